/*
 * Shows the page for adding a contingency to a work order. It gets its view model through the
 * SimpleIoc container and App.Locator. Two buttons open the service and failure-type picker pages,
 * each guarded by a tap lock. Whenever the page reappears, the selected service and failure type
 * are copied from the view model into the picker titles.
 */
using System;
using System.Linq;
using AlnoVik.Extensions;
using AlnoVik.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using Plugin.Media;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using GalaSoft.MvvmLight.Ioc;
using AlnoVik.Configuration;
using Plugin.Media.Abstractions;


namespace AlnoVik.MvvM.Views
{    
    public partial class AddWOContingency : ContentPage, ITapLockMixin, IDisposable
    {
        #region Properties

        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }

        public string PWO_REF { get; set; }
        public string InternalStatus { get; set; }
        public bool Is_Online_Mode  { get; set; }

        #endregion

        public AddWOContingency(int PWO_Id, string PWO_Ref, string Project_Service_Ref, string Project_Service_Slip_Name, bool Is_Online_Mode,  string InternalStatus)
        {
            PWO_REF = PWO_Ref;
            this.InternalStatus     = InternalStatus;
            this.Is_Online_Mode     = Is_Online_Mode;
            // InternalStatus must be assigned before this call, because the registered factory
            // reads this.InternalStatus when it builds the view model.
            this.BindingContext     = GetContingencyViewModel( PWO_Id,  PWO_REF ,Project_Service_Ref,Project_Service_Slip_Name,   Is_Online_Mode);
            InitializeComponent ();
			AppSetting.CurrentHelpAction = HelpAction.AddContingency;
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
        }

        private async void Btn_GetService_Clicked(object Sender, EventArgs e)
        {
            // The push runs only if the lock was acquired, so repeated taps cannot stack several
            // picker pages, and the lock is released after PushAsync completes.
            if (this.AcquireTapLock())
            {
                await Navigation.PushAsync(new ServiceSelectContingency(Is_Online_Mode)); 
                this.ReleaseTapLock();
            }
        }

        private async void Btn_GetFailureType_Clicked(object Sender, EventArgs e)
        {
            if (this.AcquireTapLock())
            {
                await Navigation.PushAsync(new FailureTypeAddContingency(Is_Online_Mode));
                this.ReleaseTapLock();
            }
        }

        private AddContingencyViewModel GetContingencyViewModel(int PWO_Id, string PWO_Ref, string Project_Service_Ref, string Project_Service_Slip_Name, bool Is_Online_Mode)
        {
            // The factory is registered only when none exists, so a later page built with a
            // different PWO_Id keeps the first page's arguments.
            if (!SimpleIoc.Default.IsRegistered<AddContingencyViewModel>())
            {
                SimpleIoc.Default.Register<AddContingencyViewModel>(() =>
                {
                    return new AddContingencyViewModel(PWO_Id,Project_Service_Ref ,Project_Service_Slip_Name, PWO_Ref, Is_Online_Mode, this.InternalStatus);
                });
            }
            return App.Locator.AddContingencyVM;
        }

        public async void GetServiceSelected()
        {
            // Until a service has been chosen, the picker keeps its current title.
            if (App.Locator.AddContingencyVM.SelectPickerDataGetAllServices != null)
            {
                var nameService = (App.Locator.AddContingencyVM.SelectPickerDataGetAllServices).Service_Name;
                Requested_Additional_Service.Title = nameService;
            }
        }

        public async void GetFailureTypeSelected()
        {
            if (App.Locator.AddContingencyVM.SelectedFailerType != null)
            {
                var nameFailureType = (App.Locator.AddContingencyVM.SelectedFailerType).SR_Failure_TYPES_NAME;
                Failure_Type.Title = nameFailureType;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // OnAppearing also fires when a picker page is popped, which is how selections made
            // there reach the titles.
            GetServiceSelected();
            GetFailureTypeSelected();
            this.BindingContext = App.Locator.AddContingencyVM;
            NavigationPage.SetHasNavigationBar(this, true);
            // For PWO_REF "WO1", the title is "WO1 - " followed by the localized contingency text.
            this.Title = (string.Concat(this.PWO_REF, " - ", AppResources.ContingencyServices));
        }

        public void Dispose()
        {
            // Releases nothing and only suppresses finalization.
            GC.SuppressFinalize(this);
        }
    }
}
