/*
 * Login screen bound to the login view model from the app locator. It hides the navigation bar and
 * drops its bindings and image when it leaves the screen.
 */
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class LoginPage : ContentPage, IDisposable
    {
        public LoginPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // The context is set before InitializeComponent, so bindings in the markup resolve
            // against it as they are created.
            BindingContext = App.Locator.Login;
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Clearing the context detaches this page from the view model, which lives on in the
            // locator after this page.
            this.BindingContext = null;
            img_login.Source = "";
        }

        #region IDISPOSABLE MEMBERS

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
