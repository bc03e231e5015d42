using System;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;
using AlnoVik.UI.MasterDetail;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    /// <summary>
    /// Shown when the app reports an error it could not handle ("CRM" message).
    /// </summary>
    public partial class AtlasCRM : ContentPage, IDisposable
    {
        public AtlasCRM(Exception exception)
        {
            InitializeComponent();
            if (exception != null)
                lblException.Text = exception.Message;
        }

        /// <summary>
        /// Starts again as the app does: a stored user gets the menu page, anyone else the login
        /// page.
        /// </summary>
        void btnReload_Clicked(object sender, EventArgs e)
        {
            CurrentUserTable currentUser = new CurrentUserRepository().GetFirstOrDefault();
            if (currentUser != null)
            {
                Application.Current.MainPage = new RootPage();
                App.Master = Application.Current.MainPage as RootPage;
            }
            else
            {
                Application.Current.MainPage = new NavigationPage(new LoginPage());
            }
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
