/*
 * Lists a work order's items and opens an ItemInfoPage for the one tapped. Each appearance binds a
 * new WOItemsViewModel and attaches the list's refresh and selection handlers. Each disappearance
 * clears the binding and detaches them, so returning to the page does not add a second
 * subscription.
 */
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using AlnoVik.Resx;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class WOItemsPage : ContentPage, ITapLockMixin, IDisposable
    {

        public int PWO_Id { get; set; }
        public bool Is_Online_Mode { get; set; }
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }
        public WOItemsPage(string PWO_Ref, int PWO_Id,bool Is_Online_Mode)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            Title = PWO_Ref + " - " + AppResources.Items;

            this.PWO_Id = PWO_Id;
            this.Is_Online_Mode = Is_Online_Mode;
            AppSetting.CurrentHelpAction = HelpAction.Items;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = (new MvvM.ViewModels.WOItemsViewModel(PWO_Id, Is_Online_Mode));
            woItemsList.Refreshing += woItemsList_Refreshing;
            woItemsList.ItemSelected += woItemsList_ItemSelected;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BindingContext = null;
            woItemsList.Refreshing -= woItemsList_Refreshing;
            woItemsList.ItemSelected -= woItemsList_ItemSelected;
        }
        public void woItemsList_Refreshing(object sender, EventArgs e)
        {
            // Refresh rebuilds the view model synchronously, so the refreshing indicator is set
            // and cleared around that construction.
            woItemsList.IsRefreshing = true;
            BindingContext = (new ViewModels.WOItemsViewModel(PWO_Id, Is_Online_Mode));
            woItemsList.IsRefreshing = false;
        }

        public async void woItemsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The body runs only when AcquireTapLock returns true, and the lock is released after
            // PushAsync completes.
            if (this.AcquireTapLock())
            {
                if (((ListView)sender).SelectedItem == null)
                    return;

                // The selection is cleared after reading the item so the same row can be chosen
                // again; clearing it raises ItemSelected with no selection, and the null check
                // above returns on that call.
                var WOItems = e.SelectedItem as Models.WOItemModel;
                ((ListView)sender).SelectedItem = null;
                await Navigation.PushAsync(new ItemInfoPage(WOItems));
                this.ReleaseTapLock();
            }
        }
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
