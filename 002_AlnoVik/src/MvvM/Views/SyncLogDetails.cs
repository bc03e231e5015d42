/*
 * Shows sync log entries for one work order id. The view model is rebuilt from that id on
 * appearing, on pull-to-refresh and after a cancel, and it is dropped on disappearing. Each row's
 * Retry and Cancel buttons carry the row as CommandParameter. Retry passes the row's action to
 * SyncCallRegistration.SyncAll. Cancel works only when a connection is available; it cancels the
 * row's work-order action and reloads the list.
 */
using System;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Extensions;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.Sync;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
	public partial class SyncLogDetails : ContentPage, ITapLockMixin, IDisposable
	{
		int PWO_ID;

		TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

		public SyncLogDetails(int pWO_ID)
		{
			PWO_ID = pWO_ID;

			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);

			this.Title = AppResources.ATLASSyncLog;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			this.BindingContext = new SyncLogDetailsViewModel(PWO_ID);

			syncLogsList.Refreshing += syncLogsList_Refreshing;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			this.BindingContext = null;

			syncLogsList.Refreshing -= syncLogsList_Refreshing;

		}

		public void syncLogsList_Refreshing(object sender, EventArgs e)
		{
			syncLogsList.IsRefreshing = true;
			this.BindingContext = new SyncLogDetailsViewModel(PWO_ID);
			syncLogsList.IsRefreshing = false;
		}

		public void btnRetry_Clicked(object sender, EventArgs e)
		{
			if (this.AcquireTapLock())
			{
				App.ShowLoading();
				// The button's CommandParameter must be a WOSyncLogDetails row, otherwise the cast
				// throws.
				var row = (WOSyncLogDetails)((sender as Button).CommandParameter);
				SyncCallRegistration.SyncAll(row.Action);
				App.HideLoading();

				this.ReleaseTapLock();
			}
		}
		public async void btnCancel_Clicked(object sender, EventArgs e)
		{
			if (this.AcquireTapLock())
			{
				// Without a connection only an alert is shown; the tap lock is still released
				// below.
				if (CrossConnectivity.Current.IsConnected)
				{
					App.ShowLoading();
					var row = (WOSyncLogDetails)((sender as Button).CommandParameter);
					await SyncCallRegistration.CancelAction(row.PWO_Id, row.Action);
					this.BindingContext = new SyncLogDetailsViewModel(PWO_ID);
					App.HideLoading();
				}
				else
				{
					this.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
				}

				this.ReleaseTapLock();
			}
		}

		#region IDisposable implementation
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
		}
		#endregion

	}
}
