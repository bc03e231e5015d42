/*
 * Shows the signed-in user's company name and email, and offers two navigation commands: one to
 * the password change page and one to the email notification page. Values are copied from
 * CurrentUser once in the constructor, so later changes to CurrentUser do not reach these
 * properties. Both commands check connectivity first and show an alert instead of navigating when
 * offline.
 */
using System;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using Xamarin.Forms;
using AlnoVik.MvvM.Views;
using System.Windows.Input;
using AlnoVik.Resx;

namespace AlnoVik.MvvM.ViewModels
{
    public class ProfileUserViewModel : ViewModelBase
    {
        /// <summary>
        /// Must be set by the owning page before either command runs, because both handlers push
        /// onto it.
        /// </summary>
        public INavigation Navigation { get; set; }
        private string _CompanyName { get; set; }

        public string CompanyName
        {
            get
            {
                return _CompanyName;
            }
            set
            {
                _CompanyName = value;

                RaisePropertyChanged(() => CompanyName);
            }
        }
        private string _EmailLbl { get; set; }

        public string EmailLbl
        {
            get
            {
                return _EmailLbl;
            }
            set
            {
                _EmailLbl = value;

                RaisePropertyChanged(() => EmailLbl);
            }
        }
        public ICommand CommandChangePassword { get; set; }
        public ICommand CommandEmailNotication { get; set; }
       
        public ProfileUserViewModel()
        {
            CompanyName = CurrentUser.CompanyName;
            EmailLbl = CurrentUser.Email;

            CommandChangePassword = new Command(ChangePasswordClick);
            CommandEmailNotication = new Command(EmailNoticationClick);
        }

        private async void ChangePasswordClick()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                return;
            }

            // The new page goes onto the stack held in Navigation, so going back returns to this
            // profile page.
            await Navigation.PushAsync(new ChangePassword());
        }

        private async void EmailNoticationClick()
        {
            if (!CrossConnectivity.Current.IsConnected)
            {
                await Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                return;
            }

            await Navigation.PushAsync(new ManageEmailNotification());
        }
    }
}
