/*
 * Shows one site's information. It stores the site id and online flag, marks SiteInfo as the
 * current help topic, and builds a fresh SiteInfoViewModel each time the page appears, dropping it
 * on disappearing.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.ViewModels;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class WOSiteInfoPage : ContentPage, IDisposable
    {
        public int Site_Id { get; set; }
        public bool Is_Online_Mode { get; set; }
        public WOSiteInfoPage(int Site_Id, bool Is_Online_Mode)
        {
            InitializeComponent();
            this.Site_Id = Site_Id;
            this.Is_Online_Mode = Is_Online_Mode;
            AppSetting.CurrentHelpAction = HelpAction.SiteInfo;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // A new view model on every appearance means returning to the page replaces, rather
            // than reuses, the previous one.
            this.BindingContext = new SiteInfoViewModel(Site_Id, this.Is_Online_Mode);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            this.BindingContext = null;
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
