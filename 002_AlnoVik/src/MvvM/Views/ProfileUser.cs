/*
 * Binds the user profile page to a view model given this page's Navigation, sets the title and
 * help topic, and confirms exit on back.
 */
using System;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
	public partial class ProfileUser : ContentPage, IDisposable
	{
		public ProfileUser()
		{
            ProfileUserViewModel vm = new ProfileUserViewModel();
            vm.Navigation = this.Navigation;
            this.BindingContext = vm;
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, true);

			this.Title = AppResources.ProfileUser;

			AppSetting.CurrentHelpAction = HelpAction.UserName;
        }

		/// <summary>
		/// The confirmation runs asynchronously on the main thread while true is returned at once,
		/// so back navigation is always blocked; App.Close runs only on Android after Yes.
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
