/*
 * Lists the activities of one project service of a work order, and lets the user acknowledge an
 * activity or open the add-contingency page for it. Each appearance builds a new
 * ProjectServiceActivityViewModel from the stored work order id, service and online flag, and each
 * disappearance drops it. Both activity actions refuse work orders whose status is Assigned or
 * RejectedByTech. Both read the tapped activity from the CommandParameter of the image's first tap
 * recognizer.
 */
using System;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.MvvM.Models;
using AlnoVik.Configuration;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Acr.UserDialogs;
using Plugin.Connectivity;
using AlnoVik.Enums;
using AlnoVik.Extensions;

namespace AlnoVik.MvvM.Views
{
    public partial class WOServiceActivitiesPage : ContentPage, ITapLockMixin, IDisposable
    {
        /// <summary>
        /// Implemented explicitly, so it is reachable only through the ITapLockMixin interface.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        public int _PWO_Id { get; set; }
        public bool Is_Online_Mode { get; set; }
        public ProjectServiceModel _CurrentProjectService { get; set; }

        public string InternalStatus { get; set; }

        /// <summary>
        /// PWO_Ref is used only for the title; the other arguments are kept for building the view
        /// model and for the status checks in the tap handlers.
        /// </summary>
        public WOServiceActivitiesPage(int PWO_Id, string PWO_Ref, ProjectServiceModel projectService, bool Is_Online_Mode,string InternalStatus)
        {
            InitializeComponent();

            _PWO_Id = PWO_Id;
            this.InternalStatus = InternalStatus;

            _CurrentProjectService = projectService;
            this.Is_Online_Mode = Is_Online_Mode;

            NavigationPage.SetHasNavigationBar(this, true);

            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);

            this.Title = PWO_Ref + " - " + AppResources.Activities;
            // Set here so the help page shows the activities text for this screen.
            AppSetting.CurrentHelpAction = HelpAction.Activities;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Called on every appearance, so returning to this page builds a new view model rather
            // than reusing the one dropped in OnDisappearing.
            this.populateInfo();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.BindingContext = null;
        }

        private void populateInfo()
        {
            // Takes only the service name and PROJECT_SERVICES_ID from the stored service,
            // together with the work order id and online flag.
            this.BindingContext = new ProjectServiceActivityViewModel(_PWO_Id, _CurrentProjectService.SERVICE_NAME, _CurrentProjectService.PROJECT_SERVICES_ID, this.Is_Online_Mode);
        }

        public void ActivitiesListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // Setting SelectedItem to null below raises ItemSelected again with a null item,
                // and this check ends that call.
                if (((ListView)sender).SelectedItem == null)
                {
                    return;
                }

                ((ListView)sender).SelectedItem = null;
                this.ReleaseTapLock();
            }
        }

        public async void btnAddContingency_Tapped(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                var _TapGestureRecognizer = ((Image)sender).GestureRecognizers[0] as TapGestureRecognizer;
                var _Activity = _TapGestureRecognizer.CommandParameter as ActivityModel;

                // Removes the AddContingencyViewModel registration from the SimpleIoc container
                // before navigating. This happens whether or not the status check below lets the
                // page open.
                SimpleIoc.Default.Unregister<AddContingencyViewModel>();
                // A work order that is still Assigned or RejectedByTech gets the not-accepted
                // alert instead of the add-contingency page.
                if(this.InternalStatus != eSubcoInternalStatus.Assigned && this.InternalStatus != eSubcoInternalStatus.RejectedByTech)
                    await Navigation.PushAsync(new AddWOContingency(_PWO_Id, _CurrentProjectService.WO_Ref, _CurrentProjectService.PROJECT_SERVICES_REF, _Activity.Activity_Name, this.Is_Online_Mode,this.InternalStatus));
                else await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);


                this.ReleaseTapLock();
            }
        }

        public async void btnAckActivity_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.InternalStatus != eSubcoInternalStatus.Assigned && this.InternalStatus != eSubcoInternalStatus.RejectedByTech)
                {
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        App.ShowLoading();

                        var _TapGestureRecognizer = ((Image)sender).GestureRecognizers[0] as TapGestureRecognizer;
                        var _Activity = _TapGestureRecognizer.CommandParameter as ActivityModel;

                        var result = await WOProjectServices_ServiceManager.AckActivity(_Activity.Subco_Project_Services_Slips_ID, this._PWO_Id);
                        // The loader is hidden as soon as the server replies, before the reply
                        // text is examined.
                        App.HideLoading();

                        // The reply is matched on lowercase substrings in this order, so a reply
                        // containing both "success" and "not assigned" counts as success. Any
                        // other reply shows the not-acknowledged message.
                        if (result.ToLower().Contains("success"))
                        {
                            // The view model is rebuilt before the confirmation alert is shown.
                            this.populateInfo();

                            await this.DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.ActivityAcknowledged_Result, _Activity.Activity_Name), AppResources.OK);

                        }
                        else if (result.ToLower().Contains("not assigned"))
                        {
                            // When the reply says "not assigned", the work order is removed from
                            // offline storage before the alert is shown.
                            await OfflineDBDataManager.DeleteWorkOrderFromOffline(this._PWO_Id, 0);

                            await this.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                        }
                        else
                        {
                            await this.DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.ActivityNotAcknowledged_Result, _Activity.Activity_Name), AppResources.OK);
                        }
                    }
                    else
                    {
                        await this.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    }
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
                }
            }
            catch (Exception)
            {
                // The loader is cleared and the failure shown; the activity stays unacknowledged.
                App.HideLoading();
                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.AtlasServerConnectionFailed, AppResources.OK);
            }
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

}
