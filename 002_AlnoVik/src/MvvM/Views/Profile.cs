/*
 * Binds the settings page to a new view model, sets the help topic, and intercepts the back button
 * to confirm exit.
 */
using System;
using Xamarin.Forms;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.Extensions;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
	public partial class Profile : ContentPage, IDisposable
	{
		public Profile()
		{
			BindingContext = new ProfileViewModel();
			InitializeComponent();

			AppSetting.CurrentHelpAction = HelpAction.Settings;
		}

		/// <summary>
		/// Returning true cancels the default back navigation; the app closes only on Android when
		/// the user confirms, and otherwise the page stays.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (await DisplayAlert(AppResources.ATLASMessage, AppResources.ExitApp_Confirm, AppResources.Yes, AppResources.No))
				{
					if (Device.OS == TargetPlatform.Android)
					{
						App.Close();
					}
				}
			});
			return true;
		}

		#region IDisposable implementation
		public void Dispose ()
		{
			GC.SuppressFinalize (this);
		}
		#endregion
	}
}
