/*
 * Takes the old, new and confirmation passwords from bound fields and enables the change button
 * once all three are filled. When the command runs, the passwords are sent with the login email to
 * the password service. The reply text is matched against known messages to choose a localized
 * alert. On success, the first stored user record is updated with the new password. After any
 * server reply the three fields are cleared, which also disables the button again.
 */
using System;
using GalaSoft.MvvmLight;
using System.Windows.Input;
using AlnoVik.ServiceManager;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Models
{
    public class ChangePasswordViewModel : ViewModelBase
    {
        private string _NewPassword { get; set; }
        public string NewPassword
        {
            get { return _NewPassword; }
            // The button state is raised here as well because EnableChangePasswordButton reads
            // this value; without it the button would not re-evaluate as the user types.
            set
            {
                _NewPassword = value;
                RaisePropertyChanged(() => NewPassword);
                RaisePropertyChanged(() => EnableChangePasswordButton);
            }
        }

        private string _ConfirmNewPassword { get; set; }
        public string ConfirmNewPassword
        {
            get { return _ConfirmNewPassword; }
            set
            {
                _ConfirmNewPassword = value;
                RaisePropertyChanged(() => ConfirmNewPassword);
                RaisePropertyChanged(() => EnableChangePasswordButton);
            }
        }

        private string _OldPassword { get; set; }
        public string OldPassword
        {
            get { return _OldPassword; }
            set
            {
                _OldPassword = value;
                RaisePropertyChanged(() => OldPassword);
                RaisePropertyChanged(() => EnableChangePasswordButton);
            }
        }

        public bool EnableChangePasswordButton
        {
            get
            {
                // New and confirmation passwords must contain non-whitespace text, but the old
                // password only has to be non-null. For example, OldPassword "" with NewPassword
                // "a" and ConfirmNewPassword "a" gives true.
                return !string.IsNullOrWhiteSpace(NewPassword) && OldPassword != null && !string.IsNullOrWhiteSpace(ConfirmNewPassword);
            }
        }

        public string CreatorEMail { get; set; }
        public ICommand CommandChangePassword { get; set; }


        /// <summary>
        /// The email given here identifies the account in every change request this instance sends.
        /// </summary>
        public ChangePasswordViewModel(string loginmail)
        {
            App.ShowLoading();
            CreatorEMail = loginmail;
            CommandChangePassword = new Command(ChangePassword);
            App.HideLoading();
        }
        /// <summary>
        /// This is async void because it is bound to a Command. Connectivity is checked first, then
        /// the two new entries are compared, and only then is the service called.
        /// </summary>
        private async void ChangePassword()
        {
            if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                // Plain string equality is used, so the comparison is case-sensitive; on a
                // mismatch no request is sent.
                if (ConfirmNewPassword == NewPassword)
                {

                    string state = await ChangePasswordServiceManager.ChangePasswordUserServiceManager(OldPassword, NewPassword, CreatorEMail);

                    // Success is detected case-insensitively by lower-casing the reply. Every
                    // error branch below compares the exact reply text, including its case.
                    if (state.ToLower() == "password changed successfully.")
                    {
                        // The token refresh and the remembered login sign in with the stored password.
                        var users = new CurrentUserRepository();
                        // Only the first stored user record is updated, so this assumes a single
                        // remembered account.
                        var user = users.GetFirstOrDefault();
                        user.Password = NewPassword;
                        await users.editDataAsync(user);
                        await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.ChangePassSuccess, Resx.AppResources.OK);
                    }
                    else
                    {
                        // Each known server message maps to its own resource string; any reply
                        // text not listed falls through to the generic ChangingPasswordError
                        // alert.
                        if (state == "Error: Password is already used before.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordAlreadyUsed, Resx.AppResources.OK);
                        }
                        else if (state == "Error: Invalid old password.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordInvalid, Resx.AppResources.OK);
                        }
                        else if (state == "Error: Invalid user email.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.UserEmailInvalid, Resx.AppResources.OK);
                        }
                        else if (state == "Error: This user is not active.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.UserEmailNotActive, Resx.AppResources.OK);
                        }
                        else if (state == "Error: Password update fails.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordFails, Resx.AppResources.OK);
                        }
                        else if (state == "Password should be greater than or equal 8 characters.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordGreaterChar, Resx.AppResources.OK);
                        }
                        else if (state == "Password should be less than or equal 128 characters.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordLessChar, Resx.AppResources.OK);
                        }
                        else if (state == "Password should contains at least one lower character.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordLeastLowerChar, Resx.AppResources.OK);
                        }
                        else if (state == "Password should contains at least one upper character.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordLeastUpperChar, Resx.AppResources.OK);
                        }
                        else if (state == "Password should contains at least one number character.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordLeastOneNumChar, Resx.AppResources.OK);
                        }
                        else if (state == "Password should contains at least one special character.")
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.PasswordLeastSpecialChar, Resx.AppResources.OK);
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.ChangingPasswordError, Resx.AppResources.OK);
                        }
                    }

                    // Fields are cleared after every server reply, whether it reports success or
                    // failure. The mismatch and offline paths skip this, so the user's input stays
                    // for correction.
                    EmptyDataPassword();
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.ConfirmedPasswordError, Resx.AppResources.OK);
                }
            }
            else
            {
                await App.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoInternetConnection, Resx.AppResources.OK);
            }

        }
        /// <summary>
        /// Nulls are assigned through the properties so that change notifications clear the bound
        /// entries and recompute the button; a null OldPassword fails the != null test.
        /// </summary>
        public void EmptyDataPassword()
        {
            this.NewPassword = null;
            this.ConfirmNewPassword = null; ;
            this.OldPassword = null;
        }

    }
}
