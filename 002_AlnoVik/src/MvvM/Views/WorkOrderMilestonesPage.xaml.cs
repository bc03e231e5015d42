/*
 * Shows the milestones of one work order and handles the taps on each milestone panel:
 * acknowledge, hold reasons, clear actual date and copy the planned date. The binding context is a
 * MilestonesViewModel built from the stored WorkOrderModel on each appearance, on pull-to-refresh
 * and after a successful acknowledgement. Acknowledging needs an accepted work order, online mode
 * and a connection. The date buttons change the bound MilestoneModel directly, then run
 * LoadVMMilestone to give the view a new list of the same milestones.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.Configuration;
using AlnoVik.ServiceManager;
using Acr.UserDialogs;
using AlnoVik.Enums;
using Plugin.Connectivity;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;
using AlnoVik.Extensions;

namespace AlnoVik.MvvM.Views
{
    public partial class WorkOrderMilestonesPage : ContentPage , ITapLockMixin, IDisposable
    {
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        public WorkOrderModel workOrderModel { get; set; }
        public WorkOrderMilestonesPage (WorkOrderModel workOrderModel)
        {
            this.workOrderModel = workOrderModel;
            InitializeComponent ();

            NavigationPage.SetHasNavigationBar (this, true);

            NavigationPage.SetBackButtonTitle (this, AppResources.BackButton);
            this.Title = workOrderModel.WO_Ref + " - " + AppResources.Milestones;
            AppSetting.CurrentHelpAction = HelpAction.Milestones;
        }

        protected override void OnAppearing ()
        {
            base.OnAppearing ();

            BindMilestones ();

            // Subscribed on appearing and removed in OnDisappearing, so repeated appearances keep
            // a single handler attached.
            this.milestonesListView.Refreshing += milestonesListView_Refreshing;
        }

        protected override void OnDisappearing ()
        {
            base.OnDisappearing ();
            this.BindingContext = null;
            this.milestonesListView.Refreshing -= milestonesListView_Refreshing;
        }

        public void BindMilestones()
        {
            this.BindingContext = new MilestonesViewModel(workOrderModel.PWO_Id, workOrderModel.WO_Ref, workOrderModel.Internal_Status, this.workOrderModel.Is_Online_Mode);
        }

        /// <summary>
        /// The rebuild is synchronous, so IsRefreshing turns true and back to false within the same
        /// call, after the new view model is bound.
        /// </summary>
        public void milestonesListView_Refreshing(object sender, EventArgs e)
        {
            ((ListView)sender).IsRefreshing = true;

            this.BindMilestones();

            ((ListView)sender).IsRefreshing = false;
        }

        public async void btnAckMilestone_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A work order whose Internal_Status is Assigned or RejectedByTech is refused with
                // the not-accepted alert before anything else happens.
                if (workOrderModel.Internal_Status != eSubcoInternalStatus.Assigned && workOrderModel.Internal_Status != eSubcoInternalStatus.RejectedByTech)
                {
                    App.ShowLoading();

                    var _TapGestureRecognizer = ((Image)sender).GestureRecognizers[0] as TapGestureRecognizer;

                    Boolean isConnected = CrossConnectivity.Current.IsConnected;
                    // Branch order decides the message. Online mode with a connection sends the
                    // request; otherwise a work order not in online mode gets ChangeToOnlineMode,
                    // and only an online one without a connection gets NoInternetConnection. For
                    // example, offline mode with no connection gives ChangeToOnlineMode.
                    if (this.workOrderModel.Is_Online_Mode && isConnected)
                    {
                        var result = await MilestonesServiceManager.AckMilestone(((MilestoneModel)_TapGestureRecognizer.CommandParameter).Subco_SR_WO_Milestone_Id, this.workOrderModel.PWO_Id);
                        // "success" is checked first; a reply with "not assigned" removes the work
                        // order from offline storage, and any other reply shows the
                        // not-acknowledged message.
                        if (result.ToLower().Contains("success"))
                        {
                            App.HideLoading();

                            await this.DisplayAlert(AppResources.ATLASMessage, AppResources.MS_Acknowledged, AppResources.OK);

                            // A new view model is built only after the user closes the
                            // confirmation alert.
                            this.BindingContext = new MilestonesViewModel(this.workOrderModel.PWO_Id, this.workOrderModel.WO_Ref, this.workOrderModel.Internal_Status, this.workOrderModel.Is_Online_Mode);;
                        }
                        else if (result.ToLower().Contains("not assigned"))
                        {
                            await OfflineDBDataManager.DeleteWorkOrderFromOffline(this.workOrderModel.PWO_Id, 0);

                            App.HideLoading();
                            await this.DisplayAlert(AppResources.ATLASMessage, AppResources.TechNotAssigned, AppResources.OK);
                        }
                        else
                        {
                            App.HideLoading();
                            await this.DisplayAlert(AppResources.ATLASMessage, AppResources.MS_Not_Acknowledged, AppResources.OK);
                        }
                    }
                    else if (!this.workOrderModel.Is_Online_Mode)
                    {
                        App.HideLoading();
                        await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ChangeToOnlineMode, AppResources.OK);
                    }
                    else if (!isConnected)
                    {
                        App.HideLoading();
                        await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    }

                    // Each path inside the accepted branch has already hidden the loader; this
                    // call repeats it after the branches.
                    App.HideLoading();
                }
                else
                {
                    App.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WO_NotAccepted, AppResources.OK);
                }
            }
            catch (Exception)
            {
                // An exception only hides the loader; no message is shown.
                App.HideLoading();
            }
        }


        public async void btnHoldReasons_Tapped(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                try
                {
                    var _TapGestureRecognizer = ((Image)sender).GestureRecognizers[0] as TapGestureRecognizer;
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        MilestoneModel milestoneModel = _TapGestureRecognizer.CommandParameter as MilestoneModel;
                        await Navigation.PushAsync(new MilestoneHoldPage(milestoneModel.Milestone_Name, milestoneModel.WO_Milestone_Id));
                    }
                    else
                    {
                        await this.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    }
                }
                catch (Exception)
                {
                    App.HideLoading();
                }
                finally
                {
                    // Runs in finally, so the lock is freed after navigation, after the
                    // no-connection alert and after an exception.
                    this.ReleaseTapLock();
                }
            }
        }

        public async void btnClearActualDate_Tapped(object sender, EventArgs e)
        {
            var _TapGestureRecognizer = ((View)sender).GestureRecognizers[0] as TapGestureRecognizer;
            // A milestone whose Status is exactly "Done" keeps its actual date: the alert is shown
            // and nothing changes.
            if(((MilestoneModel)_TapGestureRecognizer.CommandParameter).Status == "Done")
            {
                await this.DisplayAlert(AppResources.ATLASMessage, AppResources.ActualDateRequired, AppResources.OK);
                return;
            }

            ((MilestoneModel)_TapGestureRecognizer.CommandParameter).Actual_Date_DT = null;

            // The current view model is passed on, so LoadVMMilestone rebinds that same object
            // after swapping in a new list.
            var oldViewModel = this.BindingContext as MilestonesViewModel;
            LoadVMMilestone(oldViewModel);
        }

        public void btnCopyActualDate_Tapped(object sender, EventArgs e)
        {
            var _TapGestureRecognizer = ((View)sender).GestureRecognizers[0] as TapGestureRecognizer;
            // A null planned date is stored as an empty string, so this button never sets
            // Actual_Date to null; otherwise the planned text is copied as is.
            var plannedDateTime = ((MilestoneModel)_TapGestureRecognizer.CommandParameter).Planned_Date;
            ((MilestoneModel)_TapGestureRecognizer.CommandParameter).Actual_Date = plannedDateTime == null ? "" : plannedDateTime;

            var oldViewModel = this.BindingContext as MilestonesViewModel;
            LoadVMMilestone(oldViewModel);
        }

        /// <summary>
        /// Requires the binding context to be a MilestonesViewModel, because its Milestones are
        /// read without a null check. The milestones are copied into a new list, and each item's
        /// StatusSelect is assigned to itself so its setter runs. The new list then replaces
        /// Milestones and the argument becomes the binding context; both callers pass the current
        /// view model.
        /// </summary>
        public void LoadVMMilestone(MilestonesViewModel NewViewModel)
        {
            var oldViewModel = this.BindingContext as MilestonesViewModel;
            List<MilestoneModel> listMilestone = new List<MilestoneModel>();
            listMilestone.AddRange(oldViewModel.Milestones);
            foreach (var item in listMilestone)
            {
                item.StatusSelect = item.StatusSelect;
            }

            oldViewModel.Milestones = listMilestone;

            this.BindingContext = NewViewModel;
        }

        /// <summary>
        /// Only suppresses finalization; it does not unbind the view model or detach the refresh
        /// handler.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }

}
