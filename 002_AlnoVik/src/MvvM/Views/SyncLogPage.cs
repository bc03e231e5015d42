/*
 * Lists sync logs and reports whether the page is visible through the static IsOpened. While
 * visible, it subscribes to the "SyncLogPage" message and rebuilds its view model when a
 * SyncResult carries the message "Refresh"; pull-to-refresh rebuilds it too. Selecting a log that
 * finished with errors opens its details page.
 */
using System;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using Xamarin.Forms;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Sync;

namespace AlnoVik.MvvM.Views
{
	public partial class SyncLogPage : ContentPage
	{
		/// <summary>
		/// Static and shared by every instance: true between appearing and disappearing.
		/// </summary>
		public static bool IsOpened { get; set; }

		public SyncLogPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);

			this.Title = AppResources.ATLASSyncLog;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			this.BindingContext = new SyncLogViewModel();

			IsOpened = true;

			// Handlers and the message below are attached on appearing and detached on
			// disappearing so repeated visits do not stack duplicates.
			syncLogsList.Refreshing += syncLogsList_Refreshing;
			syncLogsList.ItemSelected += syncLogsList_ItemSelected;

			MessagingCenter.Subscribe<string, SyncResult>(this, "SyncLogPage",
			(sender, result) =>
			{
				if (result.SyncMessage == "Refresh")
				{
					this.BindingContext = new SyncLogViewModel();
				}
			});
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BindingContext = null;

			IsOpened = false;

			syncLogsList.Refreshing -= syncLogsList_Refreshing;
			syncLogsList.ItemSelected -= syncLogsList_ItemSelected;
			MessagingCenter.Unsubscribe<string, SyncResult>(this, "SyncLogPage");
		}

		public void syncLogsList_Refreshing(object sender, EventArgs e)
		{
			syncLogsList.IsRefreshing = true;
			this.BindingContext = new SyncLogViewModel();
			syncLogsList.IsRefreshing = false;
		}


		public void syncLogsList_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var item = ((ListView)sender).SelectedItem;

			var log = item as WOSyncLog;

			// The null check on item comes first because log would also be null. The selection is
			// then cleared so the same row can be picked again.
			if (item != null && log.IsFinishedWithErrors)
			{
				Navigation.PushAsync(new SyncLogDetails(log.PWO_Id));
			}
			((ListView)sender).SelectedItem = null;
		}
	}
}
