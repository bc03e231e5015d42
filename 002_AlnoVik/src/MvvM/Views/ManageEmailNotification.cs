/*
 * Binds an email notification list to a new view model at construction; pull-to-refresh reloads by
 * swapping in a fresh view model instead of updating the old one.
 */
using System;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
	public partial class ManageEmailNotification : ContentPage, IDisposable
	{
		public ManageEmailNotification()
		{
			BindingContext = new ManageEmailNotificationViewModel();
			InitializeComponent();

			AppSetting.CurrentHelpAction = HelpAction.ManageEmailnotification;
        }

		public void emailNot_Refreshing(object sender, EventArgs e)
		{
			// IsRefreshing is set and then cleared around the swap, which runs synchronously.
			EmailNotListView.IsRefreshing = true;
			this.BindingContext = new ManageEmailNotificationViewModel();
			EmailNotListView.IsRefreshing = false;
		}

		#region IDisposable implementation
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
		}
		#endregion
	}
}
