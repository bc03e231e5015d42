/*
 * Builds the work-order list the view binds to. When online, it fetches orders with the current
 * filter, reconciles them with the local repository, colors each by internal status and adds it in
 * server order. When offline, it loads stored orders, sorts them by the chosen key and shows them.
 * Every call replaces the collection with a new one and raises WorkOrders again. EmptyValues and
 * DisplaySearchBar are recomputed only at the end of the online merge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.ServiceManager;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.Enums;
using Xamarin.Forms;
using System.Collections.ObjectModel;

namespace AlnoVik.MvvM.ViewModels
{
    public class WOListViewModel : GalaSoft.MvvmLight.ViewModelBase 
    {
        /// <summary>
        /// The collection is replaced rather than cleared on each reload, which is why WorkOrders
        /// has no setter and populateInfo raises its change itself.
        /// </summary>
        private ObservableCollection<WorkOrderModel> _workOrders { get; set; }
        public ObservableCollection<WorkOrderModel> WorkOrders
        {
            get
            {
                
               return _workOrders;
            }
        }

        /// <summary>
        /// Filter passed to ReadAllWorkOrders. An empty value means the unfiltered list, and only
        /// then are stale local orders deleted.
        /// </summary>
        private string CurrentFilterAction;
        /// <summary>
        /// Expected to be one of the four AppResources sort labels; null or any other text leaves
        /// the order unchanged.
        /// </summary>
        private string CurrentSortBy;

        private bool _EmptyValues;
        public bool EmptyValues
        {
            get { return _EmptyValues; }
            set
            {
                _EmptyValues = value;
                RaisePropertyChanged(() => EmptyValues);
            }
        }

        private bool _ReloadAgain = false;
        public bool ReloadAgain
        {
            get { return _ReloadAgain; }
            set
            {
                _ReloadAgain = value;
                RaisePropertyChanged(() => ReloadAgain);
            }
        }
        private bool _DisplaySearchBar = false;
        public bool DisplaySearchBar
        {
            get { return _DisplaySearchBar; }
            set
            {
                _DisplaySearchBar = value;
                RaisePropertyChanged(() => DisplaySearchBar);
            }
        }

        int populateInfoMax = 0;

        /// <summary>
        /// Each read builds a new Command whose execution reruns the full load.
        /// </summary>
        public Command RefreshWOList
        {
            get
            {
                return new Command(() =>
                {
                    populateInfo();
                });
            }
        }

        WorkOrderRepository _WorkOrderRepository = new WorkOrderRepository();
        /// <summary>
        /// Loading starts here, but populateInfo is async void, so the constructor returns before
        /// any data arrives.
        /// </summary>
        public WOListViewModel(string CurrentAction = "", string CurrentSortBy = null)
        {

            this.CurrentFilterAction = CurrentAction;
            this.CurrentSortBy = CurrentSortBy;

            populateInfo();
        }

        public async void populateInfo()
        {

            populateInfoMax++;
            // The handler is attached before any Add, so every item added later gets its
            // PropertyChanged subscription.
            _workOrders = new ObservableCollection<WorkOrderModel>();
            _workOrders.CollectionChanged += ContentCollectionChanged;
            RaisePropertyChanged(() => WorkOrders);
            try
            {
                
                App.ShowLoading();
                if (Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
                {
                    List<WorkOrderModel> WorkOrdersAPI = await WorkOrderServiceManager.ReadAllWorkOrders(CurrentFilterAction);

                    // A null reply adds nothing, so the list stays empty and the empty-state flags
                    // keep their previous values.
                    if (WorkOrdersAPI != null)
                    {
                        List<WorkOrderModel> alreadyExistsOfflineWos = _WorkOrderRepository.GetAll();
                        // Local rows whose PWO_Id the server no longer returns are deleted first;
                        // only the unfiltered list tells which orders are no longer assigned.
                        if (string.IsNullOrEmpty(CurrentFilterAction))
                            await DeleteWONotAssign(alreadyExistsOfflineWos, WorkOrdersAPI);
                        
                        // The repository is re-read so the merge sees it as it stands after any
                        // deletions.
                        alreadyExistsOfflineWos = _WorkOrderRepository.GetAll();
                        await InsertWOAssign(alreadyExistsOfflineWos, WorkOrdersAPI);
                        
                    }
                }
                else
                {


                    List<WorkOrderModel> AlreadyExistsRecords = _WorkOrderRepository.GetAll();
                    // The list is passed by ref because the sort builds a new list and assigns it
                    // back to this local.
                    SortWorkOrders(ref AlreadyExistsRecords);

                    foreach (var workOrder in AlreadyExistsRecords)
                    {
                        _workOrders.Add(workOrder);
                    }
                }
                App.HideLoading();
            }
            catch (Exception ex) { 
                App.HideLoading(); 
            }
        }

        /// <summary>
        /// Each descending sort orders by date descending, then by time of day ascending. For
        /// example, 5 Mar 14:00, 4 Mar 10:00 and 5 Mar 09:00 become 5 Mar 09:00, 5 Mar 14:00, 4 Mar
        /// 10:00. A null date makes .Value throw, and populateInfo catches it before any item is
        /// added.
        /// </summary>
        void SortWorkOrders(ref List<WorkOrderModel> workorders)
        {
            if (CurrentSortBy != null)
            {
                if (CurrentSortBy == AppResources.Start_Date_Asc)
                {
                    workorders = workorders.OrderBy(wo => wo.Start_Date_DT_2.Value.Date).ThenBy(wo => wo.Start_Date_DT_2.Value.TimeOfDay).ToList();
                }
                else if (CurrentSortBy == AppResources.Start_Date_Desc)
                {
                    workorders = workorders.OrderByDescending(wo => wo.Start_Date_DT_2.Value.Date).ThenBy(wo => wo.Start_Date_DT_2.Value.TimeOfDay).ToList();
                }
                else if (CurrentSortBy == AppResources.Assigned_Date_Asc)
                {
                    workorders = workorders.OrderBy(wo => wo.Assigned_Date_DT_2.Value.Date).ThenBy(wo => wo.Assigned_Date_DT_2.Value.TimeOfDay).ToList();
                }
                else if (CurrentSortBy == AppResources.Assigned_Date_Desc)
                {
                    workorders = workorders.OrderByDescending(wo => wo.Assigned_Date_DT_2.Value.Date).ThenBy(wo => wo.Assigned_Date_DT_2.Value.TimeOfDay).ToList();
                }
            }
        }


        public async Task DeleteWONotAssign(List<WorkOrderModel> alreadyExistsOfflineWos, List<WorkOrderModel> WorkOrdersAPI)
        {
            foreach (var Wo in alreadyExistsOfflineWos)
            {
                // Each local row is looked up by PWO_Id in the server list; rows with no match are
                // deleted.
                if (WorkOrdersAPI.Where(wo => wo.PWO_Id == Wo.PWO_Id).FirstOrDefault() == null)
                {
                    await _WorkOrderRepository.deleteDataAsync(Wo);
                }
            }
        }
        public async Task InsertWOAssign(List<WorkOrderModel> alreadyExistsOfflineWos, List<WorkOrderModel> WorkOrdersAPI)
        {
            foreach (WorkOrderModel workOrder in WorkOrdersAPI)
            {
                var WorkOrder = alreadyExistsOfflineWos.Where(wo => wo.PWO_Id == workOrder.PWO_Id).FirstOrDefault();
                if (WorkOrder != null)
                {
                    var Is_Available_Offline = WorkOrder.Is_Available_Offline;
                    var Is_Online_Mode = WorkOrder.Is_Online_Mode;
                    var ID = WorkOrder.ID;
                    // After this assignment both variables point to the server object. The next
                    // lines copy the local primary key and the two offline flags onto it, so the
                    // edit overwrites the stored row with server data while keeping those local
                    // values.
                    WorkOrder = workOrder; // object offline
                    WorkOrder.ID = ID;
                    WorkOrder.Is_Available_Offline = Is_Available_Offline;
                    WorkOrder.Is_Online_Mode = Is_Online_Mode;
                    await this._WorkOrderRepository.editDataAsync(workOrder);
                }
                else
                {
                    // Orders seen for the first time are marked as online mode before they are
                    // inserted.
                    workOrder.Is_Online_Mode = true;
                    await this._WorkOrderRepository.insertDataAsync(workOrder);
                }

                // Colors are assigned after the save call. InProgress is the only status that also
                // sets a background color, and any status not listed falls to the last color.
                if (workOrder.Internal_Status == eSubcoInternalStatus.Assigned)
                {
                    workOrder.Internal_Status_Color = Color.Gray;
                }
                else if (workOrder.Internal_Status == eSubcoInternalStatus.AcceptedByTech)
                {
                    workOrder.Internal_Status_Color = Color.FromHex("#ffa500");
                }
                else if (workOrder.Internal_Status == eSubcoInternalStatus.RejectedByTech)
                {
                    workOrder.Internal_Status_Color = Color.Red;
                }
                else if (workOrder.Internal_Status == eSubcoInternalStatus.InProgress)
                {
                    workOrder.Internal_Status_Color = Color.White;
                    workOrder.Internal_Status_BackColor = Color.FromHex("#006400");
                }
                else if (workOrder.Internal_Status == eSubcoInternalStatus.Pending)
                {
                    workOrder.Internal_Status_Color = Color.FromHex("#ADD8E6");
                }
                else if (workOrder.Internal_Status == eSubcoInternalStatus.Completed)
                {
                    workOrder.Internal_Status_Color = Color.FromHex("#55e355");
                }
                else
                {
                    workOrder.Internal_Status_Color = Color.FromHex("#006400");
                }
                _workOrders.Add(workOrder);
            }

            // Runs once after the whole server list has been added, so the flags reflect the final
            // count.
            ValidtionWOList();
        }


        public void ValidtionWOList()
        {
            // Both flags come from the count alone: zero items shows the empty state and hides the
            // search bar, and any items do the reverse.
            if (_workOrders == null || _workOrders.Count == 0)
            {
                EmptyValues = true;
                DisplaySearchBar = false;
            }
            else
            {
                EmptyValues = false;
                DisplaySearchBar = true;
            }
            if (_workOrders == null || _workOrders.Count == 0)
            {
                if (DisplaySearchBar)
                {
                    ReloadAgain = true;
                }
            }
        }

       
        public void ContentCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change subscriptions; other collection actions leave handlers as
            // they are.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                foreach (WorkOrderModel entityViewModel in e.OldItems)
                {
                    entityViewModel.PropertyChanged -= EntityViewModelPropertyChanged;
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                foreach (WorkOrderModel entityViewModel in e.NewItems)
                {
                    entityViewModel.PropertyChanged += this.EntityViewModelPropertyChanged;
                }
            }
        }
        public void EntityViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }
    }
}
