using System;
using System.Linq;
namespace AlnoVik.MvvM.ViewModels
{
	/// <summary>
	/// Login ViewModel.
	/// </summary>
	public class LoginViewModel : GalaSoft.MvvmLight.ViewModelBase
    {
		#region Properties
		private string _userName { get; set; }
		/// <summary>
		/// Gets or sets the user name.
		/// </summary>
		/// <value>The user name.</value>
		public string UserName
		{
			get { return _userName; }
			set
			{
				_userName = value;
				// Raises IsLoginVisible rather than UserName, because the login control's
				// visibility depends on both UserName and Password.
				RaisePropertyChanged(() => this.IsLoginVisible);
			}
		}

		private string _password { get; set; }
		/// <summary>
		/// Gets or sets the password.
		/// </summary>
		/// <value>The password.</value>
		public string Password
		{
			get { return _password; }
			set
			{
				_password = value;
				// Same as UserName: a password change can flip IsLoginVisible.
				RaisePropertyChanged(() => this.IsLoginVisible);
			}
		}

			private string _errorMessage { get; set; }
			/// <summary>
			/// Gets or sets the error message.
			/// </summary>
			/// <value>The error message.</value>
			public string ErrorMessage
			{
				get { return _errorMessage; }
				set
				{
					_errorMessage = value;
					RaisePropertyChanged(() => this.ErrorMessage);
				}
			}

		public bool _rememberMe { get; set; }
		public bool RememberMe
		{
			get { return _rememberMe; }
			set
			{
				_rememberMe = value;
			}
		}

		/// <summary>
		/// Gets the login.
		/// </summary>
		/// <value>The login.</value>
		public Xamarin.Forms.Command Login
		{
			get
			{
				// A new Command is built on every read of this property.
				return new Xamarin.Forms.Command(() =>
				{
					// When offline, only an alert is shown and no login request is sent.
					if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
					{
						Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoInternetConnection, Resx.AppResources.OK);
					}
					else {
						LoginAync();
					}
				});
			}
		}

        //LoginAync
		async void LoginAync()
		{
            App.ShowLoading();
			var result = await ServiceManager.LoginServiceManager.Login(UserName, Password);

			// A null result gets the same no-connection alert as the offline check in Login.
			if (result != null)
			{
				if (string.IsNullOrEmpty(result.ErrorMessage))
				{
					//save user
					var CurrentUser = new ServiceManager.CurrentUserRepository();
					// Stored users are cleared first, so the table keeps only the user who just
					// signed in.
					CurrentUser.DeleteAll();
					CurrentUser.insertData(new DL.SQLite.Tables.CurrentUserTable()
					{
						UserId = int.Parse(result.LoginId),
						UserName = UserName,
						BranchId = result.BranchId,
						CountryId = result.CountryId,
						CompanyId = result.CompanyId,
						Token = result.Token,
						Saved_Time = DateTime.Now,
						Password = Password,
						RememberMe = RememberMe,
						CompanyName = result.CompanyName,
						Email = UserName,
						CompanyContactId = Convert.ToInt32(result.CompanyContactId)
					});
					// This is awaited before RootPage is created, so the new page is built under
					// the culture set here.
					await App.SetAppCulture(ServiceManager.CurrentUser.CountryId);
					ErrorMessage = string.Empty;
					Xamarin.Forms.Application.Current.MainPage = new UI.MasterDetail.RootPage();
                    // App.Master is read back from MainPage so it refers to the same RootPage
                    // instance now on screen.
                    App.Master = (UI.MasterDetail.RootPage)Xamarin.Forms.Application.Current.MainPage;
                    // Remote notifications are registered only after a successful login.
                    Xamarin.Forms.DependencyService.Get<DependencyServices.Notification.INotification>().RegisterRemoteNotification();
				}
				else {
					// The server's message is shown and the spinner is hidden here, since this
					// path does not navigate away.
					ErrorMessage = result.ErrorMessage;
                    App.HideLoading();
				}
			}
			else {
                App.HideLoading();
				await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Resx.AppResources.ATLASMessage, Resx.AppResources.NoInternetConnection, Resx.AppResources.OK);
			}
		}

		#endregion
		/// <summary>
		/// Gets a value indicating whether this instance is login visible.
		/// </summary>
		/// <value><c>true</c> if this instance is login visible; otherwise, <c>false</c>.</value>
		public bool IsLoginVisible
		{
			get
			{
				// Both fields need a non-whitespace character, so "  " counts as empty.
				return !string.IsNullOrWhiteSpace(UserName)
					&& !string.IsNullOrWhiteSpace(Password);
			}
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="AlnoVik.MvvM.ViewModels.LoginViewModel"/> class.
		/// </summary>
		public LoginViewModel()
		{
			ErrorMessage = string.Empty;
		}

		/// <summary>
		/// Cleanup this instance.
		/// </summary>
		public override void Cleanup()
		{
			var CurrentUser = new ServiceManager.CurrentUserRepository();
			var user = CurrentUser.GetAll().FirstOrDefault();
			CurrentUser.deleteDataAsync(user);
			// Unregistering and then registering again makes the container build a fresh
			// LoginViewModel on the next resolve.
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Unregister<LoginViewModel>();
			GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.Register<LoginViewModel>();
		}

    }

}
