/*
 * Backs the home screen of one work order: it loads the stored row for the order it is given,
 * builds a fixed list of section tabs, and exposes commands that save the order for offline use,
 * delete or refresh that offline copy, and open a section page. The shared CurrentWorkOrder row
 * drives the state. Its Is_Available_Offline flag switches SaveText between save and delete
 * wording, and that wording picks the branch SaveWO takes. Its Is_Online_Mode flag decides whether
 * a tab opens straight away or first needs local rows for the order. EnableSaveWO and
 * DisplayRefreshWOInfo are set around each long operation so the view can disable the save button
 * and show or hide the refresh action.
 */
using AlnoVik.Configuration;
using AlnoVik.Extensions;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.Views;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoVik.MvvM.ViewModels
{
    /// <summary>
    /// Tab taps go through AcquireTapLock and ReleaseTapLock from ITapLockMixin, so a tap that
    /// comes while an earlier one is still being handled is ignored.
    /// </summary>
    public class WOHomeViewModel : ViewModelBase, ITapLockMixin
    {

        #region Fields

        private WorkOrderRepository woRepo = new WorkOrderRepository();
        private bool _EnableSaveWO = false;
        private bool _Read_Data_From_Online;
        private int _PWO_ID = 0;
        /// <summary>
        /// Starts as the save wording; the SaveText getter returns this field only while the order
        /// is not marked available offline.
        /// </summary>
        private string _saveText = AppResources.SaveWOOffline;
        private WorkOrderRepository _WorkOrderRepository;
        private bool _DisplayRefreshWOInfo = false;
        #endregion

        #region Properties
        /// <summary>
        /// Assigned by the owning page. NavigateToSelectedTab pushes every section page through it,
        /// so it must be set before a tab is tapped.
        /// </summary>
        public INavigation Navigation { set; get; }
        TapLockMixinVars ITapLockMixin.TapLockMixinVars { get; set; }
        public bool EnableSaveWO
        {
            set
            {
                _EnableSaveWO = value;
                RaisePropertyChanged(() => this.EnableSaveWO);
            }
            get
            {
                return _EnableSaveWO;
            }
        }

        /// <summary>
        /// The constructor sets this to the inverse of Is_Online_Mode, and it is cleared after the
        /// offline copy is deleted.
        /// </summary>
        public bool Read_Data_From_Online
        {
            set
            {
                _Read_Data_From_Online = value;
                RaisePropertyChanged(() => this.Read_Data_From_Online);
            }
            get { return _Read_Data_From_Online; }
        }

        public int PWO_ID
        {
            set
            {
                _PWO_ID = value;
                RaisePropertyChanged(() => this.PWO_ID);
            }
            get { return _PWO_ID; }
        }


        public string SaveText
        {
            set
            {
                _saveText = value;
                RaisePropertyChanged(() => this.SaveText);
            }
            // The stored flag takes priority over the field: while Is_Available_Offline is true,
            // the delete wording is returned whatever was last set. SaveWO compares this value to
            // decide between saving and deleting, so reading it needs CurrentWorkOrder to be
            // loaded.
            get
            {
                if (CurrentWorkOrder.Is_Available_Offline)
                    return AppResources.DeleteFromOffline;
                else
                    return _saveText;
            }
        }

        public bool DisplayRefreshWOInfo
        {
            set
            {
                _DisplayRefreshWOInfo = value;
                RaisePropertyChanged(() => this.DisplayRefreshWOInfo);
            }
            get { return _DisplayRefreshWOInfo; }
        }

        /// <summary>
        /// Backing store for WoTabs. WoTabs raises no change notification, so the list is set once,
        /// in the constructor.
        /// </summary>
        private List<WorkOrderTabItem> _WoTabs { set; get; }
        public List<WorkOrderTabItem> WoTabs
        {
            set { _WoTabs = value; }
            get
            {
                return _WoTabs;
            }
        }
        /// <summary>
        /// Holds the row loaded from local storage, not the instance passed to the constructor. It
        /// stays unset when no stored row has that PWO_Id.
        /// </summary>
        private WorkOrderModel CurrentWorkOrder { set; get; }

        #endregion

        #region ctor
        /// <summary>
        /// Only the PWO_Id of the argument is used; the rest comes from the repository, so the
        /// flags reflect what storage holds. When no row matches, the flags keep their false
        /// defaults and only the tabs are built.
        /// </summary>
        public WOHomeViewModel(WorkOrderModel CurrentWorkOrder)
        {

            _WorkOrderRepository = new WorkOrderRepository();
            var wo = _WorkOrderRepository.searchFor(w => w.PWO_Id == CurrentWorkOrder.PWO_Id).FirstOrDefault();
            if (wo != null)
            {
                this.CurrentWorkOrder = wo;
                PWO_ID = wo.PWO_Id;


                
                {
                    EnableSaveWO = true;
                    // Holds the inverse of the stored flag, so an order whose Is_Online_Mode is
                    // false gives true here.
                    Read_Data_From_Online = !wo.Is_Online_Mode;

                    // The refresh action is offered only for an order that already has a local
                    // copy.
                    if (wo.Is_Available_Offline)
                        DisplayRefreshWOInfo = true;
                }
            }


            WoTabs = GetWoTabs();

        }

        #endregion

        #region Functions

        #endregion
        /// <summary>
        /// Builds the seven section tabs in display order. Each TabName is the same resource string
        /// that NavigateToSelectedTab compares against to choose a page, so a tab added here also
        /// needs a matching branch there, or tapping it only releases the lock.
        /// </summary>
        private List<WorkOrderTabItem> GetWoTabs()
        {
            var tabs = new List<WorkOrderTabItem>
            {
                    new WorkOrderTabItem
                    {
                        TabName=AppResources.WorkOrder_Info,


                    },
                     new WorkOrderTabItem
                    {
                        TabName=AppResources.Site_Info

                    },
                      new WorkOrderTabItem
                    {
                        TabName= AppResources.Milestones
                    },
                      new WorkOrderTabItem
                    {
                        TabName= AppResources.Document
                    },
                    new WorkOrderTabItem
                    {
                         TabName=AppResources.Contiengecies
                    },
                    new WorkOrderTabItem
                    {
                         TabName=AppResources.Service_Activities
                    },
                     new WorkOrderTabItem
                    {
                        TabName=AppResources.Items
                    }
            };
            return tabs;
        }
        #region Commands
        /// <summary>
        /// Returns a new Command on every read. The command starts SaveWO without awaiting it, so
        /// the bool result is dropped and errors are handled inside SaveWO.
        /// </summary>
        public Command SaveWO_Offline
        {
            get
            {
                return new Command(() => { SaveWO(); });
            }
        }

        /// <summary>
        /// Saves or deletes the offline copy of the current order. The delete path returns true
        /// whether or not the user confirms. The save path returns true only when
        /// SaveWorkOrderOffline returns 1, and false when the limit is reached, there is no
        /// connection, or the save fails.
        /// </summary>
        public async Task<bool> SaveWO()
        {
            try
            {
                // Any wording other than the save text, which here means DeleteFromOffline, tells
                // the method the order is already stored locally, so the tap deletes it.
                if (SaveText != AppResources.SaveWOOffline)
                {
                    var answer = await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DeleteWO_Offline, AppResources.Yes, AppResources.No);
                    if (answer)
                    {
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentWorkOrder.PWO_Id, 0);
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.WODeletedFromOffline, AppResources.OK);
                        // The row is reloaded after the delete so Is_Available_Offline and
                        // Is_Online_Mode, and therefore SaveText, match what storage now holds.
                        CurrentWorkOrder = _WorkOrderRepository.searchFor(wo => wo.PWO_Id == CurrentWorkOrder.PWO_Id).FirstOrDefault();
                        // Puts the bound state back to that of an order with no local copy, so the
                        // next tap takes the save branch and the refresh action is hidden.
                        Read_Data_From_Online = false;
                        SaveText = AppResources.SaveWOOffline;
                        DisplayRefreshWOInfo = false;
                    }

                }
                else
                {
                    int res = 0;
                    // Counts every stored order marked available offline, across all work orders
                    // and not just this one.
                    var offlineWorkOrdersCount = new WorkOrderRepository().searchFor(wo => wo.Is_Available_Offline == true).Count;
                    // With MaxOfflineWoSize at 10 and 10 orders already stored, the save is
                    // refused and the alert shows 10; any other count goes on to the save.
                    if (offlineWorkOrdersCount == AppSetting.MaxOfflineWoSize)
                    {
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.WorkOrdersCount_Offline, offlineWorkOrdersCount), AppResources.OK);
                    }
                    else
                    {
                        // Saving needs a connection. Without one, only an alert is shown and res
                        // stays 0, so the method returns false.
                        if (CrossConnectivity.Current.IsConnected)
                        {
                            var answer = await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.DownloadWithAttachment, AppResources.Yes, AppResources.No);
                            // The button is disabled and the spinner shown before the long save so
                            // a second tap cannot start another one; the success, failure and
                            // exception paths below all turn the button back on.
                            EnableSaveWO = false;
                            App.ShowLoading();
                            // bool.ToString gives "True" or "False", so after lowering this tests
                            // for the Yes answer: Yes passes true to SaveWorkOrderOffline and No
                            // passes false.
                            if (answer.ToString().ToLower() == "true")
                            {
                                res = await OfflineDBDataManager.SaveWorkOrderOffline(CurrentWorkOrder, true);
                            }
                            else
                            {
                                res = await OfflineDBDataManager.SaveWorkOrderOffline(CurrentWorkOrder, false);
                            }

                            // A result of 1 means success; any other value is treated as failure.
                            if (res == 1)
                            {
                                App.HideLoading();
                                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.WOSavedToOffline, CurrentWorkOrder.WO_Ref), AppResources.OK);
                                // The wording is set directly because CurrentWorkOrder is not
                                // reloaded here, so its Is_Available_Offline may still read false.
                                SaveText = AppResources.DeleteFromOffline;
                                DisplayRefreshWOInfo = true;
                                EnableSaveWO = true;
                            }
                            else
                            {
                                EnableSaveWO = true;
                                // On failure, whatever the save left locally is deleted, and the
                                // row is switched back to online mode and written to storage, so
                                // later reads of this order go to the server.
                                await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentWorkOrder.PWO_Id, false);
                                CurrentWorkOrder.Is_Online_Mode = true;

                                await _WorkOrderRepository.editDataAsync(CurrentWorkOrder);
                                App.HideLoading();
                                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ATLASException, AppResources.OK);
                            }

                            App.HideLoading();


                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);

                        }
                    }

                    return res == 1;
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from storage, the network or an alert ends up here. The spinner is
                // hidden and the button re-enabled so the screen is not left blocked, and false is
                // returned.
                App.HideLoading();
                EnableSaveWO = true;
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ATLASException, AppResources.OK);
                return false;
            }

        }
        /// <summary>
        /// Follows the same pattern as SaveWO_Offline: a new Command on each read that starts
        /// RefreshWOInfoAction without awaiting it.
        /// </summary>
        public Command RefreshWOInfo
        {
            get
            {
                return new Command(() => { RefreshWOInfoAction(); });
            }
        }
        /// <summary>
        /// Re-downloads the local copy by deleting it and saving it again. A failed save is handled
        /// as in the first save: the order goes back online and the error is shown. Returns false
        /// after an exception.
        /// </summary>
        public async Task<bool> RefreshWOInfoAction()
        {
            try
            {
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    var answer = await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.RefreshWODataWithAttachment, AppResources.Yes, AppResources.No);
                    EnableSaveWO = false;
                    App.ShowLoading();

                    // The existing copy is deleted before the new download, so if the save then
                    // fails the order has no local copy at all.
                    await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentWorkOrder.PWO_Id, false);
                    var res = 0;
                    // Uses the same Yes test as SaveWO: Yes passes true and No passes false.
                    if (answer.ToString().ToLower() == "true")
                    {
                        res = await OfflineDBDataManager.SaveWorkOrderOffline(CurrentWorkOrder, true);
                    }
                    else
                    {
                        res = await OfflineDBDataManager.SaveWorkOrderOffline(CurrentWorkOrder, false);
                    }

                    App.HideLoading();
                    EnableSaveWO = true;
                    // On failure the local copy is deleted again and the bound state goes back to
                    // that of an order with no copy: the save wording is shown and the refresh
                    // action is hidden.
                    if (res != 1)
                    {
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(CurrentWorkOrder.PWO_Id, 0);
                        SaveText = AppResources.SaveWOOffline;
                        DisplayRefreshWOInfo = false;
                        await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ATLASException, AppResources.OK);
                        return false;
                    }
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, string.Format(AppResources.WOSavedToOffline, CurrentWorkOrder.WO_Ref), AppResources.OK);
                    SaveText = AppResources.DeleteFromOffline;
                }
                else
                {
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                }

                // True is also returned when there is no connection and nothing was refreshed.
                return true;
            }
            catch (Exception ex)
            {
                App.HideLoading();
                EnableSaveWO = true;
                await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.ATLASException, AppResources.OK);
                return false;
            }
        }

        /// <summary>
        /// The command parameter is the tapped item, which NavigateToSelectedTab casts to
        /// WorkOrderTabItem to read its TabName.
        /// </summary>
        public Command SelectedItem
        {
            get
            {
                return new Command((item) => { NavigateToSelectedTab(item); });
            }
        }

        /// <summary>
        /// Declared async void, so the command starts it without waiting. Branches that open a page
        /// release the lock before awaiting PushAsync. Branches that show the no-data alert keep
        /// the lock until the alert closes and the final release runs, which blocks further taps in
        /// the meantime.
        /// </summary>
        private async void NavigateToSelectedTab(object item)
        {
            if (this.AcquireTapLock())
            {
                // Works on a snapshot of CurrentWorkOrder, because SaveWO can replace that
                // property while this method is awaiting.
                var _CurrentWorkOrder = CurrentWorkOrder;
                // An order in online mode needs the server for every section, so with no
                // connection nothing opens; an order in offline mode goes on to the local-data
                // checks below.
                if (_CurrentWorkOrder.Is_Online_Mode == true && !CrossConnectivity.Current.IsConnected)
                {
                    await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoInternetConnection, AppResources.OK);
                    this.ReleaseTapLock();
                    return;
                }
                var title = (item as WorkOrderTabItem).TabName;
                // Work order info is the only section that opens in offline mode without first
                // checking for local rows.
                if (title == AppResources.WorkOrder_Info)
                {
                    this.ReleaseTapLock();
                    await Navigation.PushAsync(new WODetailPage(_CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.Is_Online_Mode));

                }
                else if (title == AppResources.Milestones)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {
                        this.ReleaseTapLock();
                        await Navigation.PushAsync(new WorkOrderMilestonesPage(_CurrentWorkOrder));
                    }
                    else
                    {
                        // In offline mode a section opens only if local storage has rows for this
                        // order, and otherwise the no-data alert is shown. Each section below
                        // repeats this check against its own repository.
                        MilestoneRepository milestoneRepository = new MilestoneRepository();
                        var availableOfflineData = milestoneRepository.searchFor(ms => ms.PWO_Id == _CurrentWorkOrder.PWO_Id).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new WorkOrderMilestonesPage(_CurrentWorkOrder));
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }
                else if (title == AppResources.Site_Info)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {

                        this.ReleaseTapLock();
                        await Navigation.PushAsync(new SiteInfoMainPage(_CurrentWorkOrder));
                    }
                    else
                    {
                        SiteInfoRepository siteInfoRepository = new SiteInfoRepository();
                        // A Site_A_ID that is empty or not numeric finds no site and gets the
                        // no-data alert.
                        int.TryParse(_CurrentWorkOrder.Site_A_ID, out var siteA);
                        var availableOfflineData = siteInfoRepository.searchFor(st => st.Site_ID == siteA).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new SiteInfoMainPage(_CurrentWorkOrder));
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }
                else if (title == AppResources.Contiengecies)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {
                        this.ReleaseTapLock();
                        await Navigation.PushAsync(new ContingencyPage(_CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));
                    }
                    else
                    {
                        FailerProjectServiceViewRepository failerProjectServiceViewRepository = new FailerProjectServiceViewRepository();
                        // The id is copied to a local first, so the query predicate compares
                        // ms.PWO_ID against a plain int.
                        var pwoId = _CurrentWorkOrder.PWO_Id;
                        var availableOfflineData = failerProjectServiceViewRepository.searchFor(ms => ms.PWO_ID == pwoId).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new ContingencyPage(_CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));

                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }
                else if (title == AppResources.Service_Activities)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {
                        this.ReleaseTapLock();
                        await Navigation.PushAsync(new WOProjectServicesPage(_CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));
                    }
                    else
                    {
                        WOServiceActivityRepository wOServiceActivityRepository = new WOServiceActivityRepository();
                        var availableOfflineData = wOServiceActivityRepository.searchFor(ms => ms.PWO_Id == _CurrentWorkOrder.PWO_Id).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new WOProjectServicesPage(_CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));

                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }
                else if (title == AppResources.Items)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {
                        this.ReleaseTapLock();
                        await Navigation.PushAsync(new WOItemsPage(_CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Is_Online_Mode));

                    }
                    else
                    {
                        WorkOrderItemsRepository workOrderItemsRepository = new WorkOrderItemsRepository();
                        var availableOfflineData = workOrderItemsRepository.searchFor(ms => ms.PWO_Id == _CurrentWorkOrder.PWO_Id).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new WOItemsPage(_CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Is_Online_Mode));

                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }
                else if (title == AppResources.Document)
                {
                    if (_CurrentWorkOrder.Is_Online_Mode == true)
                    {
                        this.ReleaseTapLock();
                        // Convert.ToInt32 gives 0 for a null Site_A_ID and throws a
                        // FormatException for text that is not a number.
                        await Navigation.PushAsync(new DocumentTypes(_CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Master_Missions_ID,
                        Convert.ToInt32(_CurrentWorkOrder.Site_A_ID), Convert.ToInt32(CurrentUser.CompanyId), null, _CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));
                    }
                    else
                    {
                        DocumentScopeRepository documentScopeRepository = new DocumentScopeRepository();
                        // Local document data is found through document scope rows whose PWO_ID
                        // matches this order.
                        var availableOfflineData = documentScopeRepository.searchFor(ms => ms.PWO_ID == _CurrentWorkOrder.PWO_Id).Any();
                        if (availableOfflineData == true)
                        {
                            this.ReleaseTapLock();
                            await Navigation.PushAsync(new DocumentTypes(_CurrentWorkOrder.PWO_Id, _CurrentWorkOrder.Master_Missions_ID,
                            Convert.ToInt32(_CurrentWorkOrder.Site_A_ID), Convert.ToInt32(CurrentUser.CompanyId), null, _CurrentWorkOrder.WO_Ref, _CurrentWorkOrder.Is_Online_Mode, _CurrentWorkOrder.Internal_Status));
                        }
                        else
                        {
                            await App.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.NoOfflineDataExists, AppResources.OK);
                        }
                    }
                }

                // Clearing the snapshot and releasing the lock here covers the no-data alert
                // branches and a tab title that matches no branch.
                _CurrentWorkOrder = null;
                this.ReleaseTapLock();
            }
        }
        #endregion
    }
}
