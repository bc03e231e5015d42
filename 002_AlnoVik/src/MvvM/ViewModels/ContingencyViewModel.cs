/*
 * Loads, submits and deletes the contingency entries of one work order, choosing between remote
 * calls and local SQLite repositories. ContingencyViewModel loads on construction: it calls the
 * service when online mode is set and the device is connected, otherwise it filters local rows by
 * PWO_ID, then sets the flags that switch the view between the list and an empty-data message.
 * SubmitWOContingency submits only after a permission check and shows an alert otherwise.
 * DeleteWOContingency deletes remotely when it can. Otherwise it removes local rows and, for
 * entries that carry a service ID, records a sync log entry and a pending delete row through
 * DeleteContingencyOffline.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using Plugin.Connectivity;
using AlnoVik.Resx;

namespace AlnoVik.MvvM.ViewModels
{
    public class ContingencyViewModel : ViewModelBase
    {
        #region Properties
        private string _EmptyDataValue { get; set; }
        public string EmptyDataValue
        {
            get { return _EmptyDataValue; }
            set
            {
                _EmptyDataValue = value;
                RaisePropertyChanged(() => EmptyDataValue);
            }
        }
        private bool _IsVisibleEmptyData { get; set; }
        public bool IsVisibleEmptyData
        {
            get { return _IsVisibleEmptyData; }
            set
            {
                _IsVisibleEmptyData = value;
                RaisePropertyChanged(() => IsVisibleEmptyData);
            }
        }
        private bool _IsVisibleContingency { get; set; }
        public bool IsVisibleContingency
        {
            get { return _IsVisibleContingency; }
            set
            {
                _IsVisibleContingency = value;
                RaisePropertyChanged(() => IsVisibleContingency);
            }
        }
        private List<AlnoVik.MvvM.Models.ContingencyModel> _Contingency { get; set; }
        public List<AlnoVik.MvvM.Models.ContingencyModel> Contingency
        {
            get { return _Contingency; }
            set
            {
                _Contingency = value;
                RaisePropertyChanged(() => Contingency);
            }
        }
        #endregion
        WOContingencyServiceRepository _ContingencyRepository = new WOContingencyServiceRepository();
        /// <summary>
        /// The load starts without being awaited, so the constructor returns before data arrives.
        /// The view sees the results through the change notifications raised by the property
        /// setters.
        /// </summary>
        public ContingencyViewModel(int PWO_ID, bool Is_Online_Mode)
        {
            ContingencyViews(PWO_ID, Is_Online_Mode);
        }
        /// <summary>
        /// Any exception is caught here, because an async void method cannot hand its errors back
        /// to the constructor.
        /// </summary>
        async private void ContingencyViews(int PWO_ID, bool Is_Online_Mode)
        {
            try
            {
                App.ShowLoading();
                if (Is_Online_Mode)
                {
                    // Online mode uses the service only when a connection is reported. Without one
                    // it falls back to the same local PWO_ID query that offline mode uses.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        var result = await ContingencyServiceManager.ReadAllWOContingency(PWO_ID);
                        Contingency = result.Contingencies;
                    }
                    else
                    {
                        Contingency = _ContingencyRepository.searchFor(m => m.PWO_ID == PWO_ID).ToList();
                    }
                }
                else
                {
                    Contingency = _ContingencyRepository.searchFor(m => m.PWO_ID == PWO_ID).ToList();
                }
                // If the service returns a null list, reading Count throws. The catch block below
                // then shows the same empty-data state.
                if (Contingency.Count == 0)
                {
                    EmptyDataValue = AppResources.NoDataExists;
                    IsVisibleEmptyData = true;
                    IsVisibleContingency = false;
                }
                else
                    IsVisibleContingency = true;
                App.HideLoading();
            }
            catch(Exception ex)
            {
                EmptyDataValue = AppResources.NoDataExists;
                IsVisibleEmptyData = true;
                IsVisibleContingency = false;
                App.HideLoading();
            }
        }
    }
    public class SubmitWOContingency
    {
        /// <summary>
        /// Returns the service's reply when the technician is allowed to act. Otherwise it shows an
        /// alert and returns an empty string, which callers can tell apart from a real reply.
        /// </summary>
        public async Task<string> SubmitWOContingencySerivces(int SR_Contingency_Service_ID, int PWO_ID)
        {
            if (await SubcoServiceManager.CanTechDoAction(PWO_ID))
                return await ContingencyServiceManager.SubmitContingency(SR_Contingency_Service_ID, PWO_ID);
            else
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.SubcoNotAuthorized, AppResources.OK);
                return "";
            }
        }
    }
    public class DeleteWOContingency : ViewModelBase
    {
        #region Properties
        private List<ContingencyModel> _Contingency { get; set; }
        public List<ContingencyModel> Contingency
        {
            get { return _Contingency; }
            set
            {
                _Contingency = value;
                RaisePropertyChanged(() => Contingency);
            }
        }
        private List<DL.SQLite.Tables.AddContingencySyncTable> _data { get; set; }
        public List<DL.SQLite.Tables.AddContingencySyncTable> data
        {
            get { return _data; }
            set
            {
                _data = value;
                RaisePropertyChanged(() => data);
            }
        }
        #endregion
        WOContingencyServiceRepository _ContingencyRepository = new WOContingencyServiceRepository();
        /// <summary>
        /// Returns the service's reply, "DeleteOfflineNoInternet" when online mode has no
        /// connection, or "success" in offline mode. In offline mode "success" is returned even
        /// when neither branch below matches and nothing is deleted.
        /// </summary>
        public async Task<string> DeleteWOContingencySerivces(int SR_Contingency_Service_ID, int PWO_ID, bool Is_Online_Mode, int Id, string Status, string PWO_REF)
        {
            if (Is_Online_Mode)
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    return await ContingencyServiceManager.DeleteContingency(SR_Contingency_Service_ID, PWO_ID);
                }
                else
                {
                    // Removes local rows that have this service ID and then queues the delete.
                    // DeleteContingencyOffline is not awaited, so the string can be returned
                    // before its log and queue rows are written.
                    foreach (var item in _ContingencyRepository.searchFor(ms => ms.SR_WO_Contingency_Services_ID == SR_Contingency_Service_ID))
                        await _ContingencyRepository.deleteDataAsync(item);
                    DeleteContingencyOffline(PWO_ID, SR_Contingency_Service_ID, PWO_REF);
                    return "DeleteOfflineNoInternet";
                }
            }
            else
            {
                var contingencyRepository = new WOContingencyServiceRepository();
                // An entry with no service ID and this status is matched by its local
                // ContingencyID and PWO_ID instead. Both its contingency row and its pending add
                // row are removed, and no server delete is queued.
                if (SR_Contingency_Service_ID == 0 && Status == "Created Offline")
                {
                    Contingency = contingencyRepository.searchFor(ms => ms.ContingencyID == Id && ms.PWO_ID == PWO_ID).ToList();
                    foreach (var item in Contingency)
                    {
                        await contingencyRepository.deleteDataAsync(item);
                    }
                    // The add-sync table compares PWO_ID as a string. For example, 42 is matched
                    // as "42".
                    var PWOID = PWO_ID.ToString();
                    AddContingencyRepository addcontingencyrepository = new AddContingencyRepository();
                    data = addcontingencyrepository.searchFor(ms => ms.ContingencyID == Id && ms.PWO_ID == PWOID).ToList();
                    foreach (var item in data)
                    {
                        await addcontingencyrepository.deleteDataAsync(item);
                    }
                }
                else if (SR_Contingency_Service_ID != 0)
                {
                    Contingency = contingencyRepository.searchFor(ms => ms.SR_WO_Contingency_Services_ID == SR_Contingency_Service_ID).ToList();
                    foreach (var item in Contingency)
                    {
                        await contingencyRepository.deleteDataAsync(item);
                    }
                    DeleteContingencyOffline(PWO_ID, SR_Contingency_Service_ID, PWO_REF);
                }
                return "success";
            }
        }
        /// <summary>
        /// Writes the sync log entry with the DeleteContingency action first, then inserts a
        /// pending delete row keyed by service ID, work order and the current user's id.
        /// </summary>
        public async void DeleteContingencyOffline(int PWO_ID, int SR_Contingency_Service_ID, string PWO_REF)
        {
            await Sync.SyncLogBase.SaveLog(new DL.SQLite.Tables.WOSyncLog()
            {
                PWO_Id = PWO_ID,
                CurrentAction = Enums.ePWOActions.DeleteContingency,
                PWO_Ref = PWO_REF
            });
            DeleteContingencyRepository deleteContingencyRepository = new DeleteContingencyRepository();
            await deleteContingencyRepository.insertDataAsync(new DL.SQLite.Tables.DeleteContingencySyncTable()
            {
                SR_WO_Contingency_ID = SR_Contingency_Service_ID,
                PWO_Id = PWO_ID,
                LoginId = CurrentUser.UserId
            });
        }
    }
}
