using System;
using Xamarin.Forms;

using AlnoVik.MvvM.ViewModels;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.Extensions;
using AlnoVik.Configuration;

namespace AlnoVik.MvvM.Views
{
    public partial class FailureTypeAddContingency : ContentPage, ITapLockMixin, IDisposable
    {
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        /// <summary>
        /// Is_Online_Mode is passed to each new view model: online orders read the country's
        /// failure types from the server, offline ones from the local copy.
        /// </summary>
        public FailureTypeAddContingency(bool Is_Online_Mode)
        {
            InitializeComponent();
            this.Is_Online_Mode = Is_Online_Mode;

            NavigationPage.SetHasNavigationBar(this, true);

            this.Title = AppResources.Failure_Type;
            AppSetting.CurrentHelpAction = HelpAction.FailureType;

            this.Appearing += FailureType_Appearing;
        }
        public bool Is_Online_Mode { get; set; }

        private void FailureType_Appearing(object sender, EventArgs e)
        {
            this.BindingContext = new GetFailureTypeViewModel(Is_Online_Mode);
        }

        public async void FailureTypeListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The tap lock stops a second selection while the confirmation or navigation is
            // pending.
            if (this.AcquireTapLock())
            {
                var failureType = e.SelectedItem as SRFailureTYPESNAME;
                if (failureType == null)
                {
                    this.ReleaseTapLock();
                    return;
                }

                var msg = String.Format(AppResources.SureSelectFailureType, failureType.SR_Failure_TYPES_NAME);

                var confirm = await DisplayAlert(AppResources.ATLASMessage, msg, AppResources.Yes, AppResources.No);
                if (!confirm)
                {
                    ((ListView)sender).SelectedItem = null;
                    this.ReleaseTapLock();
                    return;
                }
                // The chosen type is handed back through the shared AddContingencyVM; the add
                // page shows it when it reappears.
                App.Locator.AddContingencyVM.SelectedFailerType = failureType;
                await Navigation.PopAsync();
                this.ReleaseTapLock();
            }
        }

        #region IDisposable implementation
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
