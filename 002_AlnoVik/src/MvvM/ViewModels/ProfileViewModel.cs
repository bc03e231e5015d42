/*
 * Backs a settings screen that shows the configured server and device date format, and lets the
 * user edit a data-storage choice and two size limits. The constructor seeds every field from
 * AppSetting. Edits to the storage index, upload size or offline work-order size re-raise
 * HasChanges, which compares them with AppSetting and with fixed caps. Save checks the values
 * against the current count of offline work orders and the caps, writes them through
 * ProfileSettingRepository, then shows an alert and refreshes HasChanges. DeleteOfflineData counts
 * offline work orders, asks for confirmation and removes each one through OfflineDBDataManager.
 */
using AlnoVik.Configuration;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    public class ProfileViewModel : ViewModelBase
    {
        #region *** Properties ***

        /// <summary>
        /// A new list is built on every read of this property.
        /// </summary>
        public List<String> Values => new List<String>() { "External", "Phone" };
        /// <summary>
        /// Upper limit for UploadSize, used both by HasChanges and by SettingIsValid.
        /// </summary>
        private const int MaxOfMaxUploadDocumentSize = 15;
        /// <summary>
        /// Upper limit for OfflineWoSize, used both by HasChanges and by SettingIsValid.
        /// </summary>
        private const int MaxOfMaxOfflineWOSize = 10;

        int _DataStorageIndex { get; set; }
        /// <summary>
        /// Holds the DataStorage enum value as an int so the view can bind to it. The constructor
        /// loads it through a short cast, and SaveSettingAsync casts it back.
        /// </summary>
        public int DataStorageIndex
        {
            get { return _DataStorageIndex; }
            set
            {
                _DataStorageIndex = value;
                RaisePropertyChanged(() => DataStorageIndex);
                //hook the hasChanges to properties which are allowed to change by user
                RaisePropertyChanged(() => HasChanges);
            }
        }

        string _WebApiLink { get; set; }
        public string WebApiLink
        {
            get { return _WebApiLink; }
            set
            {
                _WebApiLink = value;
                RaisePropertyChanged(() => WebApiLink);
                //hook the hasChanges to properties which are allowed to change by user
                RaisePropertyChanged(() => HasChanges);
            }
        }

        string _OfflineWoSize { get; set; }
        /// <summary>
        /// Kept as text because it is bound to user input. HasChanges parses it with TryParse, but
        /// SettingIsValid and SaveSettingAsync use int.Parse.
        /// </summary>
        public string OfflineWoSize
        {
            get { return _OfflineWoSize; }
            set
            {
                _OfflineWoSize = value;
                RaisePropertyChanged(() => OfflineWoSize);
                //hook the hasChanges to properties which are allowed to change by user
                RaisePropertyChanged(() => HasChanges);
            }
        }
        string _UploadSize { get; set; }
        public string UploadSize
        {
            get { return _UploadSize; }
            set
            {
                _UploadSize = value;
                RaisePropertyChanged(() => UploadSize);
                //hook the hasChanges to properties which are allowed to change by user
                RaisePropertyChanged(() => HasChanges);
            }
        }
        /// <summary>
        /// Display only: it does not raise HasChanges, and only the constructor sets it.
        /// </summary>
        string _CurrentCulture { get; set; }
        public string CurrentCulture
        {
            get { return _CurrentCulture; }
            set
            {
                _CurrentCulture = value;
                RaisePropertyChanged(() => CurrentCulture);
            }
        }
        //to be related with fields which can be modified by the user
        public bool HasChanges
        {
            get
            {
                // Returns true only when something differs from AppSetting and both sizes parse as
                // integers within their caps. For example, UploadSize "20" against a stored 10
                // differs, but 20 > 15 gives false. "abc" also gives false because TryParse fails.
                int uploadSizeChanged;
                int offlineWoSizeChanged;
                var validUploadSize = int.TryParse(UploadSize, out uploadSizeChanged);
                var validOfflineWoSize = int.TryParse(OfflineWoSize, out offlineWoSizeChanged);

                var hastChanges = false;
                // On other platforms the storage index is never compared, so changing it alone
                // cannot enable saving there.
                if (Device.OS == TargetPlatform.Android)
                {
                    hastChanges = ((DataStorageIndex != (short)AppSetting.DataStorage));
                }
                // This is a string comparison, so "05" against a stored 5 counts as a change.
                if (hastChanges || ((UploadSize != AppSetting.MaxUploadDocumentSize.ToString()) || (OfflineWoSize != AppSetting.MaxOfflineWoSize.ToString())))
                {
                    if (validUploadSize && validOfflineWoSize)
                    {
                        if ((uploadSizeChanged <= MaxOfMaxUploadDocumentSize) && (offlineWoSizeChanged <= MaxOfMaxOfflineWOSize))
                            return true;
                        else
                            return false;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
        }
        public bool DisplayStorageOption
        {
            get
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    return true;
                }
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public ProfileViewModel()
        {

            // Maps the configured server to a display label. Any server not listed here shows
            // "N/A".
            var server = AppSetting.WebApiURL;
            if (server == Server.Demo)
            {
                WebApiLink = "Demo";
            }
            else
                if ((server == Server.PreProd) || (server == Server.QA_Preprod))
            {
                WebApiLink = "PreProd";
            }
            else if ((server == Server.Production) || (server == Server.Prod_API))
            {
                WebApiLink = "Production";
            }
            else WebApiLink = "N/A";

            // Each setter re-raises HasChanges while the object is being built. Reads made before
            // both sizes are set return false, because a null size fails TryParse.
            DataStorageIndex = (short)AppSetting.DataStorage;
            OfflineWoSize = AppSetting.MaxOfflineWoSize.ToString();
            UploadSize = AppSetting.MaxUploadDocumentSize.ToString();

            CurrentCulture = AppConfiguration.DeviceDateFormat;
        }

        #region ***** Command *****

        public Command Save
        {
            get
            {
                // A new Command is created on each read of Save.
                return new Command(async () =>
                {

                    //validate if values are valid
                    if (!SettingIsValid())
                    {
                        // SettingIsValid has already shown the reason, so the command just stops
                        // here.
                        return;
                    }

                    // Awaited, so the success alert and HasChanges refresh come after the
                    // repository write, and HasChanges compares against the new AppSetting values.
                    await SaveSettingAsync();


                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.Setting_SuccessSave, AppResources.OK);
                    //Notify detectChanges
                    RaisePropertyChanged(() => HasChanges);
                });
            }
        }

        async private Task SaveSettingAsync()
        {
            // Edits the first stored ProfileSetting row rather than creating a new one.
            ProfileSettingRepository _repo = new ProfileSettingRepository();
            ProfileSetting _setting = _repo.GetFirstOrDefault();

            // The storage choice is written only on Android, which mirrors HasChanges ignoring it
            // on other platforms.
            if (DisplayStorageOption)
            {
                _setting.DataStorage = (DataStorage)DataStorageIndex;
            }
            _setting.MaxUploadDocumentSize = int.Parse(UploadSize);
            _setting.MaxOfflineWoSize = int.Parse(OfflineWoSize);
            await _repo.editDataAsync(_setting);
        }
        /// <summary>
        /// Validates if updated fields in setting are valid to be saved
        /// </summary>
        private bool SettingIsValid()
        {
            // Checks run in a fixed order, and only the first failure is reported. With 4 offline
            // work orders and OfflineWoSize "3", the first check fires with the count 4 even if
            // the other values are also over their caps.
            WorkOrderRepository _repository = new WorkOrderRepository();
            var wosOffline = _repository.searchFor(wo => wo.Is_Available_Offline == true).Count;
            if (wosOffline > int.Parse(OfflineWoSize))
            {
                // The alert is not awaited, so the method returns false while the message is still
                // showing.
                Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.Setting_OfflineSize_Message, wosOffline), AppResources.OK);
                return false;
            }
            else if (int.Parse(UploadSize) > MaxOfMaxUploadDocumentSize)
            {
                // The cap is appended to the resource text before formatting, and wosOffline is
                // passed as the format argument.
                Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.Setting_UploadSize_Message + " " + MaxOfMaxUploadDocumentSize.ToString(), wosOffline), AppResources.OK);
                return false;
            }
            else if (int.Parse(OfflineWoSize) > MaxOfMaxOfflineWOSize)
            {
                Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.Setting_OfflineSize_Message_max + " " + MaxOfMaxOfflineWOSize.ToString(), wosOffline), AppResources.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Delete all the offline data
        /// </summary>
        public Command DeleteOfflineData
        {
            get
            {
                // ShowLoading and HideLoading wrap a call to an async void method that is not
                // awaited.
                return new Command(() =>
                {
                    App.ShowLoading();
                    DeleteOfflineDataAsync();
                    App.HideLoading();
                });
            }
        }

        async private void DeleteOfflineDataAsync()
        {
            WorkOrderRepository _repository = new WorkOrderRepository();
            var wosOffline = _repository.searchFor(wo => wo.Is_Available_Offline == true).Count;
            // With zero offline work orders, the user only gets a notice and no confirmation
            // prompt.
            if (wosOffline > 0)
            {

                var response = await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.DeleteAllOfflineWoConfirmation, wosOffline), AppResources.OK, AppResources.Cancel);
                if (response)
                {
                    // The list is queried again after confirmation rather than reusing the count
                    // taken earlier.
                    var woOfflineAvailables = _repository.searchFor(wo => wo.Is_Available_Offline == true);
                    foreach (var wo in woOfflineAvailables)
                    {
                        // Deletions run one at a time, and each is awaited before the next starts.
                        // The second argument is always 0.
                        int DeleteOfflineResponse = await OfflineDBDataManager.DeleteWorkOrderFromOffline(wo.PWO_Id, 0);
                    }
                    // The success alert is shown only after every deletion in the loop has been
                    // awaited.
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.Setting_SuccessDeleteAllOfflineData), AppResources.OK);
                }
            }
            else
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, String.Format(AppResources.Setting_NoOfflineWos), AppResources.OK);
            }
        }

        #endregion
    }
}
