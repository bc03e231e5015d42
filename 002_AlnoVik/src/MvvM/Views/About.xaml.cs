using System;
using AlnoVik.Configuration;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class About : ContentPage, IDisposable
    {
        /// <summary>
        /// Public and parameterless: the menu builds its pages with Activator.CreateInstance.
        /// </summary>
        public About()
        {
            InitializeComponent();
            AppSetting.CurrentHelpAction = HelpAction.About;
        }

        /// <summary>
        /// Compares the server's current version for this platform with the installed one and
        /// offers the download link when they differ.
        /// </summary>
        async void btnCheckVersion_Clicked(object sender, EventArgs e)
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                return;
            }

            App.ShowLoading();
            CurrentVersionResult currentVersion = await App.GetCurrentAppVersionAsync(Device.OS.ToString());
            App.HideLoading();

            // A failed request gives null; the version service reports that failure itself.
            if (currentVersion == null)
                return;

            if (currentVersion.Version == AppConfiguration.AppVersion)
            {
                await DisplayAlert(AppResources.ATLASMessage, AppResources.About_YouAreUpToDate, AppResources.OK);
            }
            else if (await DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.About_DownloadLatestVersion, currentVersion.Version), AppResources.Yes, AppResources.No))
            {
                Device.OpenUri(new Uri(currentVersion.DownloadLink));
            }
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
