/*
 * A page where the signed-in user changes a password. The view model it receives does the work,
 * and the page only sets the navigation bar, the back title and the help topic.
 */
using System;
using AlnoVik.Configuration;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class ChangePassword : ContentPage, IDisposable
    {
        /// <summary>
        /// The password is changed for the signed-in user's login e-mail.
        /// </summary>
        public ChangePassword()
        {
            // Set before InitializeComponent, so the XAML bindings find the view model as soon as
            // they are made.
            BindingContext = new ChangePasswordViewModel(CurrentUser.Email);
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);

            AppSetting.CurrentHelpAction = HelpAction.ChangePassword;
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
