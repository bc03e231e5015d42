/*
 * Shows the details of one work order, identified by its id and online-mode flag. A new
 * WODetailsViewModel is built each time the page appears and dropped when it disappears, so the
 * data is reloaded on every visit.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using System;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class WODetailPage : ContentPage, IDisposable
    {
        public WODetailPage(int PWO_Id, string PWO_Ref,bool Is_Online_Mode)
        {
            InitializeComponent();
            Title = PWO_Ref;
            this.PWO_Id = PWO_Id;
            this.Is_Online_Mode = Is_Online_Mode;
            AppSetting.CurrentHelpAction = HelpAction.WoInfo;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            BindingContext = (new WODetailsViewModel(PWO_Id, Is_Online_Mode));
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            BindingContext = null;
        }

        public int PWO_Id { get; set; }
        public bool Is_Online_Mode { get; set; }
        /// <summary>
        /// Only suppresses finalization; no other cleanup happens here.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
