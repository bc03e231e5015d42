/*
 * Shows a blocking screen when the app version cannot be used: it displays either the server's
 * message with a download link or a fixed unsupported-version text, and its button closes the app.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class VersionIncompatiblePage : ContentPage
    {
        string link;
        public VersionIncompatiblePage(CurrentVersionResult Version)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
            
            // With no version result, lblLink gets no text and link stays unset.
            if (Version == null)
                lblMessage.Text = AppResources.SDKVersionAppNotSupport;
            else
            {
                lblLink.Text = "Download";
                lblMessage.Text = Version.Message;
                link = Version.DownloadLink;
            }
            btnClick.Clicked += BtnClick_Clicked;
        }


        void BtnClick_Clicked(object sender, EventArgs e)
        {
            App.Close();
        }
        public void RedirctToLink(object sender, EventArgs e)
        {
            Device.OpenUri(new Uri(link));
        }
    }
}
