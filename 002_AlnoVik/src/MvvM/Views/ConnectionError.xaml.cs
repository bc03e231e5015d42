using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    /// <summary>
    /// Shown when the server cannot be reached ("ConnetionFailed" message). The failed request
    /// has already signed the user out, so trying again starts at the login page.
    /// </summary>
    public partial class ConnectionError : ContentPage, IDisposable
    {
        public ConnectionError()
        {
            InitializeComponent();
        }

        void btnRetry_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new NavigationPage(new LoginPage());
        }

        void btnClose_Clicked(object sender, EventArgs e)
        {
            App.Close();
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
