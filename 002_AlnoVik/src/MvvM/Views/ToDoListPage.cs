/*
 * Lists to-do entries from a new view model, which is rebuilt on pull-to-refresh. Tapping an entry
 * opens a work order list for that entry's query. A tap lock stops rapid taps from pushing more
 * than one page, and the selection handler frees that lock on every path where it takes it.
 * Pressing back asks whether to exit instead of going back.
 */
using System;
using AlnoVik.Extensions;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using Xamarin.Forms;
using AlnoVik.Resx;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
    public partial class ToDoListPage : ContentPage, IDisposable, ITapLockMixin
    {
        /// <summary>
        /// Holds the tap-lock state that AcquireTapLock and ReleaseTapLock read and write.
        /// </summary>
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        public ToDoListPage()
        {
            InitializeComponent();
            AppSetting.CurrentHelpAction = HelpAction.ToDoList;
            BindingContext = new ToDoListViewModel();
            todoListView.Refreshing += todoListView_Refreshing;
            todoListView.ItemSelected += todoListView_ItemSelected;
        }

        public void todoListView_Refreshing(object sender, EventArgs e)
        {
            // The view model is rebuilt synchronously, so the spinner is already cleared before
            // this handler returns.
            todoListView.IsRefreshing = true;
            this.BindingContext = new ToDoListViewModel();
            todoListView.IsRefreshing = false;
        }

        async void todoListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // If the lock is already held, this tap is ignored.
            if (this.AcquireTapLock())
            {
                var listView = sender as ListView;

                // Setting SelectedItem to null below raises this event again while the lock is held.
                // A selection cleared elsewhere gets here with no item and frees the lock.
                if (listView.SelectedItem == null)
                {
                    this.ReleaseTapLock();
                    return;
                }

                var selectedToDo = e.SelectedItem as ToDoList;
                // Entries whose Action is "0" do not navigate. The lock is released here so later
                // taps still work.
                if (selectedToDo.Action == "0")
                {
                    this.ReleaseTapLock();
                    return;
                }

                await this.Navigation.PushAsync(new WorkOrderListPage(selectedToDo.query));
                
                //Deselect Item
                listView.SelectedItem = null;
                this.ReleaseTapLock();
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The alert runs asynchronously, and the app is closed only on Android after the user
            // confirms.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var resultUser = await DisplayAlert(AppResources.ATLASMessage, AppResources.ExitApp_Confirm, AppResources.Yes, AppResources.No);

                if (resultUser)
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        App.Close();
                    }
                }
                return;
            });

            // Returning true at once blocks the default back navigation while the alert is shown.
            return true;
        }

        #region IDISPOSABLE MEMBERS

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
