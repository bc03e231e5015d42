using System;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class Help : ContentPage, IDisposable
    {
        /// <summary>
        /// Shows the help of the page built last; the view model also hides the loading indicator
        /// the menu showed before opening this page.
        /// </summary>
        public Help()
        {
            BindingContext = new HelpViewModel();
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
