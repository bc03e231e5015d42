/*
 * A page that lists the versions of one document and opens the details of a tapped version. The
 * constructor picks the source of the list, and the tap handler turns the chosen version's fields
 * into the details page's arguments. A tap lock keeps one tap at a time from navigating.
 */
using System;
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class DocumentInfoList : ContentPage, ITapLockMixin, IDisposable
    {
        /// <summary>
        /// State the tap-lock mixin keeps for this page; AcquireTapLock and ReleaseTapLock read and
        /// write it.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        /// <summary>
        /// Lists the versions of one document: from the server for an online-mode order with a
        /// connection, otherwise the versions stored with the offline copy.
        /// </summary>
        public DocumentInfoList(int SR_Document_Id, bool Is_Online_Mode)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            AppSetting.CurrentHelpAction = HelpAction.Documentinfo;

            // DocumentId is set on both paths, online and offline.
            DocumentInfoViewModel vm = new DocumentInfoViewModel() { DocumentId = SR_Document_Id };
            // Both conditions must hold, so an online-mode order with no connection falls back to
            // the stored offline versions.
            if (Is_Online_Mode && CrossConnectivity.Current.IsConnected)
                vm.GetDocumentInfoByDocumentId(SR_Document_Id);
            else
                vm.DocumentInfo_List = new DocumentInfoRepository().searchFor(d => d.SR_Document_Id == SR_Document_Id);
            BindingContext = vm;
        }

        /// <summary>
        /// A tapped version opens its details.
        /// </summary>
        public async void DocumentInfoList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // When the lock is not acquired, the selection is ignored and nothing opens.
            if (this.AcquireTapLock())
            {
                var version = e.SelectedItem as Models.DocumentInfo;
                // A null item, as when the selection is cleared, opens nothing; the lock is still
                // released so later taps work.
                if (version == null)
                {
                    this.ReleaseTapLock();
                    return;
                }
                ((ListView)sender).SelectedItem = null;

                // An empty send date is shown as "not sent yet" by the details page.
                string uploadDate = version.Upload_Date.HasValue ? version.Upload_Date.Value.ToString(AppConfiguration.DeviceDateFormat) : "";
                // Dates are written in the device's date format; a missing date becomes an empty
                // string, not null.
                string sendDate = version.Send_Date.HasValue ? version.Send_Date.Value.ToString(AppConfiguration.DeviceDateFormat) : "";
                await Navigation.PushAsync(new DocumentInfo(version.SR_Document_Id, version.File_Name, version.Document_Path, version.Version, version.Edition,
                    version.UpoaderName, uploadDate, version.SenderName, sendDate, version.Is_Link, version.Company_Name, version.FileSize));
                // Released only after the push has finished, so taps made while the page opens do
                // nothing.
                this.ReleaseTapLock();
            }
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
