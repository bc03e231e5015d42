/*
 * Logging out happens entirely in the constructor: the shared login view model is cleaned up, then
 * the app's root page is replaced with a new login page.
 */
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class LogOutPage : ContentPage, IDisposable
    {
        public LogOutPage()
        {
            InitializeComponent();
            App.Locator.Login.Cleanup();
            Application.Current.MainPage = new LoginPage();
        }

        #region IDISPOSABLE MEMBERS

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
