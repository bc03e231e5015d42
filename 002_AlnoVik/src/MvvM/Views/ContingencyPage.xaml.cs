/*
 * Shows the contingency services of one work order and lets the user add or delete them.
 * OnAppearing builds a fresh ContingencyViewModel from PWO_ID and Is_Online_Mode and binds it, so
 * the constructor, the delete paths and pull-to-refresh all call it to reload the list. Deletion
 * goes through DeleteWOContingency. Online with a connection, the technician must first pass both
 * SubcoServiceManager checks. Offline mode, or no connection, goes through
 * DeleteContingencyOffline, which treats "DeleteOfflineNoInternet" as success too.
 */
using System;
using Xamarin.Forms;
using AlnoVik.MvvM.ViewModels;
using Plugin.Connectivity;
using AlnoVik.ServiceManager;
using Xamarin.Forms.Xaml;
using AlnoVik.Resx;
using GalaSoft.MvvmLight.Ioc;
using AlnoVik.Extensions;
using AlnoVik.Enums;


namespace AlnoVik.MvvM.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContingencyPage : ContentPage, ITapLockMixin, IDisposable
    {

        /// <summary>
        /// Replaced on every OnAppearing call, so it never outlives one load of the list.
        /// </summary>
        private ContingencyViewModel vm { get; set; }
        public int PWO_ID { get; set; }
        public string PWO_REF { get; set; }
        private string ContingencySubmit;
        public string InternalStatus { get; set; }
        public bool Is_Online_Mode { get; set; }

        public ContingencyPage(int PWO_Id, string PWO_Ref, bool Is_Online_Mode, string InternalStatus)
        {
            // The values are stored before InitializeComponent, and OnAppearing and both click
            // handlers read them later.
            this.PWO_ID = PWO_Id;
            this.PWO_REF = PWO_Ref;
            this.Is_Online_Mode = Is_Online_Mode;
            this.InternalStatus = InternalStatus;

            InitializeComponent();
            AlnoVik.Configuration.AppSetting.CurrentHelpAction = HelpAction.Contingency;

            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
        }

        async void AddContingency_Clicked(object Sender, EventArgs e)
        {
            // The tap lock stops a second tap from starting another navigation while the awaits
            // below are still pending.
            if (this.AcquireTapLock())
            {
                // Any AddContingencyViewModel registration is dropped from the default container
                // before the add page is created.
                SimpleIoc.Default.Unregister<AddContingencyViewModel>();
                // Work orders still Assigned or RejectedByTech cannot take contingencies, so the
                // user gets an alert instead of the add page.
                if ((InternalStatus != eSubcoInternalStatus.Assigned) && (InternalStatus != eSubcoInternalStatus.RejectedByTech))
                {
                    await this.Navigation.PushAsync(new AddWOContingency(PWO_ID, PWO_REF, "", "", Is_Online_Mode, InternalStatus));
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
                }
                this.ReleaseTapLock();
            }
        }

        public async void Delete_Clicked(object Sender, EventArgs e)
        {
            // The tapped image carries its row data in its first gesture recognizer's
            // CommandParameter.
            var tapGesture = ((Sender as Image).GestureRecognizers[0] as TapGestureRecognizer);
            // The parameter is split on commas as service id, Id, status; "12,34,Open" gives 12,
            // "34" and "Open".
            var SR_WO_Contingency_Service_ID = (tapGesture.CommandParameter.ToString()).Split(Convert.ToChar(','))[0];
            var Id = (tapGesture.CommandParameter.ToString()).Split(Convert.ToChar(','))[1];
            var status = (tapGesture.CommandParameter.ToString()).Split(Convert.ToChar(','))[2];
            var action = await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ConfimDeleteContingency, AppResources.Yes, AppResources.No);
            // DisplayAlert returns a bool, so its text lowercased is "true" only when Yes was
            // chosen.
            if (action.ToString().ToLower() == "true")
            {
                App.ShowLoading();
                if (Is_Online_Mode)
                {
                    DeleteWOContingency ContingencyDelete = new DeleteWOContingency();
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        bool IsTechAbleDo = await SubcoServiceManager.CanTechDoAction(PWO_ID);
                        bool IsTechAssigned = await SubcoServiceManager.IsTechAssignedToWorkOrder(PWO_ID);
                        // The server delete is tried only when both checks pass; otherwise the
                        // not-authorized alert is shown.
                        if (IsTechAbleDo && IsTechAssigned)
                        {
                            var result = await ContingencyDelete.DeleteWOContingencySerivces(
								int.Parse(SR_WO_Contingency_Service_ID), PWO_ID, Is_Online_Mode, Convert.ToInt32(Id), status, PWO_REF);
                            if (result == "success")
                            {
                                App.HideLoading();
                                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyDelete, AppResources.OK);
                            }
                            else if (result.ToLower().Contains("not assigned"))
                            {
                                // A "not assigned" reply removes this work order from the offline
                                // store before the alert.
                                await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                                App.HideLoading();
                                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                            }
                            else if (result == "error")
                            {
                                App.HideLoading();
                                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyUnDelete, AppResources.OK);
                            }
                        }
                        else
                        {
                            App.HideLoading();
                            await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.SubcoNotAuthorized, AppResources.OK);
                        }
                    }
                    else //Delete Offline
                    {
                        DeleteContingencyOffline(int.Parse(SR_WO_Contingency_Service_ID), status, Id);
                    }
                    // Rebuilds the view model so the list reflects the delete.
                    this.OnAppearing();
                }
                else //Delete Offline
                {
                    DeleteContingencyOffline(int.Parse(SR_WO_Contingency_Service_ID), status, Id);
                }
            }
            // Runs on every path, including when the user answers No.
            App.HideLoading();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            vm = new ContingencyViewModel(PWO_ID, Is_Online_Mode);
            BindingContext = vm;
            NavigationPage.SetHasNavigationBar(this, true);
            Title = PWO_REF + " - " + AppResources.ContingencyServices;
        }

        public async void DeleteContingencyOffline(int SR_WO_Contingency_Service_ID, string status, string Id)
        {
            DeleteWOContingency ContingencyDelete = new DeleteWOContingency();
            var result = await ContingencyDelete.DeleteWOContingencySerivces(SR_WO_Contingency_Service_ID, PWO_ID, Is_Online_Mode, Convert.ToInt32(Id), status, PWO_REF);
            // Both success and the queued no-internet delete count as deleted and reload the list.
            // Any reply other than these and "error" or "" shows no alert.
            if (result.ToString() == "success" || result == "DeleteOfflineNoInternet")
            {
                App.HideLoading();
                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyDelete, AppResources.OK);
                this.OnAppearing();
            }
            else if (result == "error" || result == "")
            {
                App.HideLoading();
                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ContingencyUnDelete, AppResources.OK);
            }
        }

        public void ContingencyListView_Refreshing(object sender, EventArgs e)
        {
            // OnAppearing runs synchronously here, so the refresh indicator is cleared right after
            // the view model is rebuilt.
            ContingencyListView.IsRefreshing = true;
            this.OnAppearing();
            ContingencyListView.IsRefreshing = false;
        }

        public void Dispose()
        {
            // Holds no resources of its own, so disposing only suppresses finalization.
            GC.SuppressFinalize(this);
        }

        #region ITapLockMixin implementation

        /// <summary>
        /// State slot that ITapLockMixin requires for the AcquireTapLock and ReleaseTapLock calls.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        #endregion
    }
}
