/*
 * Sets up the application. The constructor seeds or upgrades the stored profile settings and picks
 * the first page from whether a stored user asked to be remembered. It also subscribes to
 * connectivity changes and to two messaging-center channels that swap in other pages. For a
 * remembered user found while online, the constructor only sets a flag, and OnStart then logs that
 * user in again, saves the new token and sets the culture from the user's country. Version checks
 * ask a service for this platform's current version and replace the main page on a mismatch.
 * Static Master holds the menu root page so handlers and static helpers can push onto its detail
 * stack.
 */
using System;
using System.Threading.Tasks;
using AlnoVik.Configuration;
using AlnoVik.DependencyServices.Global;
using AlnoVik.DependencyServices.Localization;
using AlnoVik.DependencyServices.Notification;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.DTO;
using AlnoVik.Enums;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.MvvM.Views;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using AlnoVik.Sync;
using AlnoVik.UI.MasterDetail;
using Xamarin.Forms;
using Acr.UserDialogs;
using System.Resources;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Net.Http;

namespace AlnoVik
{
    public partial class App : Application
    {
        /// <summary>
        /// Menu root page used by the messaging handlers and NotificationWO. The constructor sets
        /// it when it builds that page, and OnStart clears it when the stored user's login is
        /// refused.
        /// </summary>
        public static RootPage Master;
        /// <summary>
        /// Set only when a remembered user exists and the device reports a connection; OnStart
        /// reads it to decide whether to repeat the login.
        /// </summary>
        bool IsRememberMeChecked = false;
        private static ViewModelLocator _locator;

        public App()
        {
            InitializeComponent();
            // Declared async void and not awaited, so the profile settings row may still be in the
            // middle of being written when the constructor reads the current user below; the
            // remembered user's removal after an update is done before it returns.
            InitializeAppPropertise();
            
            // On Android, an SDK below the Jelly Bean code ends setup here. The incompatible page
            // gets no version result, and none of the subscriptions below are made.
            if (Device.OS == TargetPlatform.Android && !CheckSDKVersion())
            {
                MainPage = new NavigationPage(new VersionIncompatiblePage(null));
                return;
            }

            try
            {
                Task.Delay(1000);
                // The first stored user row decides the start page. A row with RememberMe opens
                // the menu root page even offline, while a missing row or one without the flag
                // opens the login page inside a navigation page.
                CurrentUserRepository UserRep = new CurrentUserRepository();
                CurrentUserTable currentUser = UserRep.GetFirstOrDefault();
                if (currentUser != null && currentUser.RememberMe)
                {
                    // Offline, the menu still opens, but the flag stays false, so OnStart skips
                    // the re-login.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        IsRememberMeChecked = true;
                    }
                    MainPage = new RootPage();
                    Master = MainPage as RootPage;
                }
                else
                {
                    MainPage = new NavigationPage(new LoginPage());
                }
            }
            catch (Exception ex)
            {

               // A failure while reading the user or building the page is broadcast to
               // ConnectionStatus subscribers as a lost connection.
               MessagingCenter.Send<string, bool>("App", "ConnectionStatus", false);
            }  
            CrossConnectivity.Current.ConnectivityChanged += Current_ConnectivityChanged;

            // The CRM channel carries an exception object. An "Invalid User." message sends the
            // user to a bare login page. Any other message is logged and answered with a new page,
            // which becomes the main page when there is no menu root, or is otherwise pushed onto
            // the detail stack with the menu closed. The loading dialog is hidden either way.
            MessagingCenter.Subscribe<Object>(this,"CRM", (exception) =>
            {
                Exception ex = exception as Exception;
                if (ex.Message.Contains("Invalid User."))
                {
                    Application.Current.MainPage = new LoginPage();
                }
                else
                {
                    LogExceptionAsync(ex);
                    if (Master == null)
                    {
                        MainPage = new NavigationPage(new AtlasCRM(null));
                    }
                    else
                    {
                        Master.Detail.Navigation.PushAsync(new NavigationPage(new AtlasCRM(null)));
                        Master.IsPresented = false;
                    }
                }
                HideLoading();
            });

            // Senders must use this exact channel name. The payload is ignored, and the connection
            // error page is placed the same way as in the handler above.
            MessagingCenter.Subscribe<Object>(this, "ConnetionFailed", (IsLive) =>
            {
                if (Master == null)
                {

                    MainPage = new NavigationPage(new ConnectionError());
                }
                else
                {
                    Master.Detail.Navigation.PushAsync(new NavigationPage(new ConnectionError()));
                    Master.IsPresented = false;
                }
                HideLoading();
            });
        }

        /// <summary>
        /// Returns false and replaces the main page only when online and the service returns a
        /// version that differs from the configured one. Being offline or getting a null result
        /// both count as valid.
        /// </summary>
        public bool CheckVersionValid()
        {
            bool valid = true;
            if (CrossConnectivity.Current.IsConnected)
            {
                 CurrentVersionResult currentVersionResult = GetCurrentAppVersion(Device.OS.ToString());
                 if (currentVersionResult != null && currentVersionResult.Version != AppConfiguration.AppVersion)
                 {
                     MainPage = new NavigationPage(new VersionIncompatiblePage(currentVersionResult));
                     valid = false;
                 }
            }

            return valid;
        }

        /// <summary>
        /// Unlike the synchronous form, a null result while online is treated as a lost connection
        /// and returns false. On a mismatch it returns false, but it rebuilds the incompatible page
        /// only when that page is not already on top of the current navigation page, so repeated
        /// resumes leave it as it is. Offline returns true.
        /// </summary>
        public static async Task<bool> CheckVersionValidAsync()
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                CurrentVersionResult currentVersionResult =  await GetCurrentAppVersionAsync(Device.OS.ToString());
                if (currentVersionResult != null)
                {
                    if (currentVersionResult.Version != AppConfiguration.AppVersion)
                    {
                        bool isVersionIncompatiblePageOnView = false;

                        NavigationPage navPage = Application.Current.MainPage as NavigationPage;
                        if (navPage != null)
                        {
                            isVersionIncompatiblePageOnView = (navPage.CurrentPage.GetType().Name == "VersionIncompatiblePage");
                        }

                        if (!isVersionIncompatiblePageOnView)
                        {
                            Application.Current.MainPage = new NavigationPage(new VersionIncompatiblePage(currentVersionResult));
                        }
                        return false;
                    }
                }
                else
                {
                    MessagingCenter.Send<string, bool>("App", "ConnectionStatus", false);
                    return false;
                }

            }

            return true;
        }

        /// <summary>
        /// True when the configured SDK version is at least the Jelly Bean enum value; an equal
        /// value counts as supported.
        /// </summary>
        public bool CheckSDKVersion()
        {

            int limit = Convert.ToInt32(AndroidVersionCodes.JellyBean) ;
            if (AppConfiguration.SDKVersion < limit)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Seeds a settings row with the production link and defaults when none exists. A new row
        /// starts at Version 1, so the upgrade branch below never runs for it. Any existing row is
        /// saved back, upgraded or not. Because the method is async void, its exceptions do not
        /// reach the constructor.
        /// </summary>
        async void InitializeAppPropertise()
        {
            string WebApiUrl = Server.Production;
            ProfileSettingRepository profileSettingRep = new ProfileSettingRepository();
            if (profileSettingRep != null)
            {
                ProfileSetting profileSetting = profileSettingRep.GetFirstOrDefault();
                if (profileSetting == null)
                {
                    await profileSettingRep.insertDataAsync(new ProfileSetting { WebApiLink = WebApiUrl, DataStorage = DataStorage.Phone, MaxOfflineWoSize = 10, MaxUploadDocumentSize = 5, Version = 1 });

                }
                else
                {
                    int currentSetting = profileSetting.Version;

                    if (currentSetting == 0)
                    {
                        //First time using App after Update it's required to clear older data links
                            CurrentUserRepository currentUserRep = new CurrentUserRepository();
                            CurrentUserTable currentUser = currentUserRep.GetFirstOrDefault();
                            // The user delete is waited for, so the constructor, which reads the user
                            // next, no longer finds it; the edit below saves the settings row with
                            // its new link, marked as updated.
                            profileSetting.Version = 1;
                            currentUserRep.deleteDataAsync(currentUser).Wait();
                            profileSetting.WebApiLink = WebApiUrl;
                       
                    }

                    //save updated setting.
                    await profileSettingRep.editDataAsync(profileSetting);

 

                }
            }
        }

        /// <summary>
        /// Shows the shared loading dialog with the localized text. Any exception is swallowed, so
        /// a dialog failure never reaches the caller.
        /// </summary>
        public static void ShowLoading()
        {
            try
            {
                UserDialogs.Instance.ShowLoading(AppResources.Loading_Text);
            }
            catch (Exception ex)
            {
                
            }
        }

        public static void HideLoading()
        {
            try
            {
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Tries the remote logger first when online. If the device is offline, the logger reports
        /// failure, or the call throws, the message and stack trace are stored locally instead,
        /// along with the current user, device info and local time.
        /// </summary>
        public async void LogExceptionAsync(Exception ex)
        {
            bool IslogOffline = true;
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    bool logResult = await LoggerServiceManager.Log(ex);
                    IslogOffline = !logResult;
                }
                catch (Exception)
                {
                }
            }
            if (IslogOffline)
            {
                LoggerRepository LoggerRep = new LoggerRepository();
                await LoggerRep.insertDataAsync(new LoggerTable 
                { 
                    UserID = CurrentUser.UserId,
                    DeviceInfo  = AppConfiguration.DeviceInfo,
                    ExceptionMessage = ex.Message,
                    StackTrace = ex.StackTrace,
                    Date = DateTime.Now
                });
            }
        }

        public static CurrentVersionResult GetCurrentAppVersion(string OS)
        {
            return VersionServiceManager.GetCurrentVersion(OS);
        }

        public static async Task<CurrentVersionResult> GetCurrentAppVersionAsync(string OS)
        {
            return await VersionServiceManager.GetCurrentVersionAsync(OS);
        }

        /// <summary>
        /// Reports connected only when the platform says connected and the API answers alive, and
        /// only then starts a full sync. A lost connection, a dead API or an exception all send
        /// false on ConnectionStatus.
        /// </summary>
        public async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            bool isConnected = false;
            if (e.IsConnected)
            {
                string url = AppSetting.WebApiURL;
                try
                {
                    bool isAlive = await ValidationServiceManager.IsAPIAlive();
                    if (isAlive)
                    {
                        isConnected = true;
                        SyncCallRegistration.SyncAll(ePWOActions.All);

                    }
                }
                catch (Exception ex)
                {
                    isConnected = false;
                }
            }


            MessagingCenter.Send<string, bool>("App", "ConnectionStatus", isConnected);
        }

        /// <summary>
        /// The id string goes through Convert.ToInt32, so a null id becomes 0 and non-numeric text
        /// throws. The work order's home page is pushed onto the menu root's detail stack, which
        /// requires Master to be set.
        /// </summary>
        public static async void NotificationWO(string PWOID)
        {
            WorkOrderModel WO = new WorkOrderModel();
            WO =await WorkOrderServiceManager.ReadWOInfo( Convert.ToInt32(PWOID));
            await Master.Detail.Navigation.PushAsync(new NavigationPage(new WOHome(WO)));
        }
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public static ViewModelLocator Locator
        {
            get
            {
                return _locator ?? (_locator = new ViewModelLocator());
            }
        }
        public static Page GetMainPage()
        {
            return Application.Current.MainPage;
        }
        public static void Close()
        {
            DependencyService.Get<IGlobalMethods>().CloseApplication();
        }


        /// <summary>
        /// Runs the re-login only when the constructor set the flag. On success it stores the new
        /// token and time, sets the culture and registers for remote notifications, in that order.
        /// Any exception is broadcast as a lost connection, and the loading dialog is hidden in
        /// every path.
        /// </summary>
        protected async override void OnStart()
        {
            if(IsRememberMeChecked)
            {
                try
                {
                    ShowLoading();
                    CurrentUserRepository UserRep = new CurrentUserRepository();
                    CurrentUserTable currentUser = UserRep.GetFirstOrDefault();

                    TokenDTO tokenResult = await LoginServiceManager.Login(currentUser.UserName, currentUser.Password);
                    if (tokenResult != null && string.IsNullOrEmpty(tokenResult.ErrorMessage))
                    {
                        currentUser.Token = tokenResult.Token;
                        currentUser.Saved_Time = DateTime.Now;
                        await UserRep.editDataAsync(currentUser);
                        await SetAppCulture(currentUser.CountryId);
                        DependencyService.Get<INotification>().RegisterRemoteNotification();
                    }
                    else
                    {
                        // A refused login replaces the menu page with the login page, so stale
                        // credentials never keep the user signed in; the menu page is gone too.
                        MainPage = new NavigationPage(new LoginPage());
                        Master = null;
                    }
                    HideLoading();
                }
                catch (Exception ex)
                {

                    MessagingCenter.Send<string, bool>("App", "ConnectionStatus", false);
                    HideLoading();
                }
            }
        }

        /// <summary>
        /// Asks the country service for the country's culture name; a null or empty answer falls
        /// back to the device locale.
        /// </summary>
        public static async Task SetAppCulture(string countryId)
        {
            
            string culture= await CountryServiceManager.GetCountryCulture(countryId);
            if (string.IsNullOrEmpty(culture))
            {
                //set device culture.
                DependencyService.Get<ILocalize>().SetLocale();
            }
            else
            {
                DependencyService.Get<ILocalize>().SetCulture(culture);

            }

        }



        protected override void OnSleep()
        {
        }

        /// <summary>
        /// Repeats the version check on each resume and then clears the notification badge. The
        /// check's result is ignored because the check swaps the page itself. An exception in the
        /// check also skips the badge reset.
        /// </summary>
        protected async override void OnResume()
        {
            try
            {
                await CheckVersionValidAsync();
                DependencyService.Get<IGlobalMethods>().ResetNotificationBadge();
            }
            catch (Exception ex)
            {

            }

        }
       
    }
}
