/*
 * Loads every work-order sync log entry from a repository into an observable collection for
 * display, newest ID first, and exposes a flag telling whether any were found. All loading happens
 * once, in the constructor, through populateInfo. Items added to the collection get their
 * PropertyChanged events hooked, and removed items get them unhooked.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;
using GalaSoft.MvvmLight;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace AlnoVik.MvvM.ViewModels
{
    public class SyncLogViewModel : ViewModelBase
    {

        private WOSyncLogRepository syncLogRepo = new WOSyncLogRepository();

        private ObservableCollection<WOSyncLog> _syncLogs;
        public ObservableCollection<WOSyncLog> SyncLogs
        {
            get { return _syncLogs; }

        }
        public SyncLogViewModel()
        {
            // Runs during construction, so SyncLogs and EmptyValues are set before any binding
            // reads them.
            populateInfo();

        }

        private void populateInfo()
        {
            _syncLogs = new ObservableCollection<WOSyncLog>();
            // Subscribed before any Add so each loaded entry also gets its PropertyChanged handler
            // attached.
            _syncLogs.CollectionChanged += ContentCollectionChanged;

            List<WOSyncLog> localWorkOrders = GetWOsToSync();
            if (localWorkOrders.Count == 0)
            {
                // With no entries, SyncLogs stays an empty, non-null collection and nothing is
                // added.
                EmptyValues = true;
                return;
            }
            else
            {

                EmptyValues = false;
            }


            foreach (WOSyncLog workorder in localWorkOrders)
            {
                _syncLogs.Add(workorder);
            }
        }


        private List<WOSyncLog> GetWOsToSync()
        {
            // Sorts by descending ID, so entries with IDs 3, 7, 5 come out as 7, 5, 3.
            return syncLogRepo.GetAll().OrderByDescending(sl => sl.ID).ToList();
        }

        private void ContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unregister PropertyChanged on old items
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (WOSyncLog entityViewModel in e.OldItems)
                {
                    entityViewModel.PropertyChanged -= EntityViewModelPropertyChanged;
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Add)
            {

                foreach (WOSyncLog entityViewModel in e.NewItems)
                {
                    entityViewModel.PropertyChanged += EntityViewModelPropertyChanged;
                }
            }
        }

        public void EntityViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
        private bool _EmptyValues;
        public bool EmptyValues
        {
            set
            {
                _EmptyValues = value;
                // Raises a change notification so bound views update when the flag changes.
                RaisePropertyChanged(() => EmptyValues);
            }
            get
            {
                return _EmptyValues;
            }
        }

    }
}
