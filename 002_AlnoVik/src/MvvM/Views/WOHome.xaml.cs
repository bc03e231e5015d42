/*
 * Hosts one work order's home screen and lets the user move the order between online and offline
 * mode with a switch that is on when the order is offline. Each toggle reads the stored order from
 * WorkOrderRepository. From connectivity and the order's offline availability, it then goes online
 * and syncs, refuses, saves the order offline or just marks it offline. It writes the result back
 * and binds a new WOHomeViewModel built from the stored copy. The passed-in model and the stored
 * copy are updated together so they agree.
 */
using AlnoVik.Configuration;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using AlnoVik.Sync;
using Plugin.Connectivity;
using System;
using System.Linq;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Views
{
    public partial class WOHome : ContentPage, IDisposable
    {
        public Models.WorkOrderModel _CurrentWorkOrder { get; set; }

        public WOHome(Models.WorkOrderModel CurrentWorkOrder)
        {
            _CurrentWorkOrder = CurrentWorkOrder;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, true);
            NavigationPage.SetBackButtonTitle(this, AppResources.BackButton);
            AppSetting.CurrentHelpAction = HelpAction.WODetails;

            Title = CurrentWorkOrder.WO_Ref;
            lblSite.Text = CurrentWorkOrder.Site_A;
            lblStatus.Text = CurrentWorkOrder.Internal_Status_Display;
            swtReadOnline.Toggled += swtReadOnline_Toggled;
            // Going offline forces the switch on; the toggled handler then runs as an offline-mode
            // request.
            // Subscribed as the page itself, so the subscription ends when the page is collected.
            MessagingCenter.Subscribe<string, bool>(this, "ConnectionStatus",
              (sender, connectedToInternet) =>
              {
                  if (!connectedToInternet)
                      swtReadOnline.IsToggled = true;
              });
            VM = new WOHomeViewModel(_CurrentWorkOrder);
            VM.Navigation = Navigation;
            BindingContext = VM;
            // The toggle handler is attached before this increment, so a toggle raised earlier in
            // construction sees zero and only mirrors the stored mode.
            opensCount++;
        }
        private WOHomeViewModel VM;
        private int opensCount;

        private async void swtReadOnline_Toggled(object sender, ToggledEventArgs e)
        {
            var switchCntrl = sender as Switch;
            // Mode is read from the repository copy rather than from _CurrentWorkOrder, because
            // that copy is what the handler saves back.
            var currentWO = woRepo.searchFor(wo =>
                  wo.PWO_Id == _CurrentWorkOrder.PWO_Id)
                .FirstOrDefault();
            // While the count is zero, or when the switch already shows the stored mode, it only
            // mirrors that mode and no sync or save runs.
            if (opensCount == 0 || switchCntrl.IsToggled == !currentWO.Is_Online_Mode)
                switchCntrl.IsToggled = !currentWO.Is_Online_Mode;
            else
            {
                App.ShowLoading();
                // The switch is on for offline, so newMode is true when the user asks to go
                // online; for example, turning the switch off gives newMode true.
                bool newMode = !switchCntrl.IsToggled;
                if (newMode && CrossConnectivity.Current.IsConnected)
                {
                    _CurrentWorkOrder.Is_Online_Mode = currentWO.Is_Online_Mode = true;
                    await woRepo.editDataAsync(currentWO);
                    SyncCallRegistration.SyncAll(Enums.ePWOActions.All);
                }
                else if (newMode && !CrossConnectivity.Current.IsConnected)
                {
                    App.HideLoading();
                    await DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection,
                        AppResources.OK);
                    // Setting the switch back on raises Toggled again; that call finds the switch
                    // matching the stored offline mode and only mirrors it. HideLoading already
                    // ran, so returning early skips nothing needed.
                    switchCntrl.IsToggled = true;
                    return;
                }
                else
                {
                    // An order already stored offline only needs its mode flag changed; with a
                    // connection, the user may also refresh its data.
                    if (currentWO.Is_Available_Offline)
                    {
                        _CurrentWorkOrder.Is_Online_Mode = currentWO.Is_Online_Mode = false;
                        await woRepo.editDataAsync(currentWO);
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            App.HideLoading();
                            if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage,
                            AppResources.RefreshWOInfo_Confirm, AppResources.Yes, AppResources.No))
                            {
                                await VM.RefreshWOInfoAction();
                                App.HideLoading();
                            }
                        }
                    }
                    else if (CrossConnectivity.Current.IsConnected)
                    {
                        // An order not yet stored offline is saved first, and the mode and
                        // availability flags change only if the save succeeds; declining or a
                        // failed save leaves both copies in online mode.
                        App.HideLoading();
                        if (await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage,
                            AppResources.SaveWOOffline_Confirm, AppResources.Yes, AppResources.No))
                        {
                            bool saved = await VM.SaveWO();
                            App.HideLoading();
                            if (saved)
                            {
                                _CurrentWorkOrder.Is_Online_Mode = newMode;
                                _CurrentWorkOrder.Is_Available_Offline = !newMode;
                                currentWO.Is_Online_Mode = newMode;
                                currentWO.Is_Available_Offline = !newMode;
                                await woRepo.editDataAsync(currentWO);
                            }
                        }
                    }
                }

                // The view model is rebuilt from the repository copy, so the bound page shows what
                // was just saved, whichever branch ran.
                VM = new WOHomeViewModel(currentWO);
                VM.Navigation = Navigation;
                BindingContext = VM;
                App.HideLoading();
            }
        }
        WorkOrderRepository woRepo = new WorkOrderRepository();
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
