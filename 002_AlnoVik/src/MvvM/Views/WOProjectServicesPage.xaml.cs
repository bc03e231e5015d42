/*
 * Lists the project services of a work order and opens a WOServiceActivitiesPage for a chosen
 * service, either by selecting its row or by its activities button. The page carries the order's
 * id, reference, online-mode flag and internal status, and passes them all on to that page. A new
 * WOProjectServicesViewModel is bound on each appearance and on refresh, and the binding is
 * cleared when the page disappears.
 */
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class WOProjectServicesPage : ContentPage, ITapLockMixin, IDisposable
    {
        public int _PWO_Id { get; set; }
        public string _PWO_Ref { get; set; }
        public bool Is_Online_Mode { get; set; }
        /// <summary>
        /// This page does not use the status itself; it only forwards it to
        /// WOServiceActivitiesPage.
        /// </summary>
        public string InternalStatus { get; set; }
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }
        public WOProjectServicesPage(string PWO_Ref, int PWO_Id,bool Is_Online_Mode,string InternalStatus)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            Title = PWO_Ref + " - " + AppResources.Services;
            _PWO_Id = PWO_Id;
            _PWO_Ref = PWO_Ref;
            this.InternalStatus = InternalStatus;
            this.Is_Online_Mode = Is_Online_Mode;
            AppSetting.CurrentHelpAction = HelpAction.ServiceActivities;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = (new WOProjectServicesViewModel(_PWO_Id, Is_Online_Mode));
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BindingContext = null;
        }

        public void projectServicesList_Refreshing(object sender, EventArgs e)
        {
            projectServicesList.IsRefreshing = true;
            // Refresh builds the view model synchronously, so the indicator is set and cleared
            // around that construction.
            BindingContext = (new ViewModels.WOProjectServicesViewModel(_PWO_Id, Is_Online_Mode));
            projectServicesList.IsRefreshing = false;
        }

        public async void projectServicesList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // Clearing SelectedItem below raises this event again with no selection, and this
                // check returns on that call.
                if (((ListView)sender).SelectedItem == null)
                    return;

                var projectServices = e.SelectedItem as Models.ProjectServiceModel;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new WOServiceActivitiesPage(_PWO_Id, _PWO_Ref,projectServices, Is_Online_Mode, InternalStatus));
                this.ReleaseTapLock();
            }
        }

        public async void btnActivities_Clicked(object sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                // The button's CommandParameter is read as a ProjectServiceModel and used as the
                // service to open, so no list selection is needed.
                var projectServices = (sender as Button).CommandParameter as Models.ProjectServiceModel;
                await Navigation.PushAsync(new WOServiceActivitiesPage(_PWO_Id, _PWO_Ref, projectServices, Is_Online_Mode, InternalStatus));
                this.ReleaseTapLock();
            }
        }

        /// <summary>
        /// Only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
