/*
 * Builds an observable to-do list for binding. If the device is online when the view model is
 * constructed, it reads a fixed set of query keys from the to-do service, one by one, and adds
 * each result to the collection with a display label taken from the app resources. The constructor
 * wires the collection's change event before loading starts. EmptyValues is set once from
 * connectivity, and IsRunning brackets the load loop.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Plugin.Connectivity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace AlnoVik.MvvM.ViewModels
{
    public class ToDoListViewModel : ViewModelBase
    {
        private ObservableCollection<ToDoList> _ToDoListInfo  { get; set; }
        public ObservableCollection<ToDoList> ToDoListInfo { get { return _ToDoListInfo; } }
        private bool _EmptyValues { get; set; }
        public bool EmptyValues
        {
            get
            {
                return _EmptyValues;
            }
            set
            {
                _EmptyValues = value;
                RaisePropertyChanged(() => EmptyValues);
            }
        }
        private bool _IsRunning = false;
        public bool IsRunning { get { return _IsRunning; } set { _IsRunning = value; RaisePropertyChanged(() => IsRunning); } }
        public ToDoListViewModel()
        {
            _ToDoListInfo = new ObservableCollection<ToDoList>();
            // This is subscribed before populateToDoList runs, so the Add calls made during
            // loading already pass through ContentCollectionChanged and hook each item's
            // PropertyChanged.
            this._ToDoListInfo.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ContentCollectionChanged);
            try
            {
                if (CrossConnectivity.Current.IsConnected)
                {
                    this.EmptyValues = false;
                    // populateToDoList is async void and is not awaited, so the constructor
                    // returns while items are still arriving. EmptyValues depends on connectivity
                    // alone, not on how many reads succeed.
                    populateToDoList();
                }
                else
                {
                    this.EmptyValues = true;
                }
            }
            catch (Exception e1)
            {
                App.HideLoading();
            }
        }
        public void ContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove actions are handled here. Replace, Move and Reset attach or
            // detach no handlers.
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ToDoList oldItem in e.OldItems)
                    oldItem.PropertyChanged -= this.EntityViewModelPropertyChanged;
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (ToDoList newItem in e.NewItems)
                    newItem.PropertyChanged += this.EntityViewModelPropertyChanged;

            }
        }

        public void EntityViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {            
        }
        private async void populateToDoList()
        {            
            // One service call is made per key, one after another, so the list order follows this
            // order; a key whose read fails is left out and the rest are still read.
            List<string> Query_Keys = new List<string> { "waiting_acceptance",
                                    "Milestone_Updated_New", "Milestone_update_required_New",
                                    "Waiting_for_Milestone_validation_New",
                                    "Rejected_Milestones_New", "Pending_Milestones_New",
                                    "waiting_contingency_validation",
                                    "attachment_downloaded_mobile",
                                    "cancelled_activities",
                                    "rejected_by_quality"
                                    ,"Miscellaneous_Documents_not_Sent_to_NOKIA",
                                    "Adhoc_Documents_Received_not_Downloaded"

            };            
            // This is set before the first await, so a busy indicator covers the whole sequential
            // loop. It is reset after the loop even when every read fails, because each failure is
            // caught inside the loop.
            IsRunning = true;
            foreach (var key in Query_Keys)
            {
                try
                {
                    var record = await ToDoListServiceManager.ReadAllToDoList(key);
                    record.MyToDoList = AlnoVik.Resx.AppResources.ResourceManager.GetString("ToDo_" + record.query);
                    _ToDoListInfo.Add(record);
                }
                catch (Exception)
                {
                }
            }
            IsRunning = false;

        }
    }
}
