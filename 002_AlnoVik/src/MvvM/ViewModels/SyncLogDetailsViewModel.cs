/*
 * Lists the sync log entries stored for one work order, identified by the PWO_ID given to the
 * constructor. It loads matching rows from the local repository at construction. It loads them
 * again whenever a "SyncLogPage" message arrives with SyncMessage "Refresh". It also sets
 * EmptyValues so the view can switch between the list and an empty state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlnoVik.DL.SQLite.Tables;
using GalaSoft.MvvmLight;
using Xamarin.Forms;
using AlnoVik.Sync;
using AlnoVik.ServiceManager;

namespace AlnoVik.MvvM.ViewModels
{
   public class SyncLogDetailsViewModel : ViewModelBase
    {
        private List<WOSyncLogDetails> _syncLogDetails;
        public List<WOSyncLogDetails> SyncLogDetails
        {
            set
            {
                this._syncLogDetails = value;
                this.RaisePropertyChanged(() => this.SyncLogDetails);

            }
            get { return _syncLogDetails; }
        }
        private bool _EmptyValues;

        public bool EmptyValues
        {
            set
            {
                this._EmptyValues = value;
                this.RaisePropertyChanged(() => this.EmptyValues);
            }
            get { return _EmptyValues; }
        }

        WOSyncLogDetailsRepository syncLogRepo = new WOSyncLogDetailsRepository();

       

        #region SyncLogDetailsViewModel
        public SyncLogDetailsViewModel( int PWO_ID)
        {
            populateInfo(PWO_ID);

            // The handler captures PWO_ID, so each refresh reloads the same work order.
            MessagingCenter.Subscribe<string, SyncResult>("Looger", "SyncLogPage", (sender, result) =>
            {
                if (result.SyncMessage == "Refresh")
                {
                    populateInfo(PWO_ID);
                }
            });
        }

        private void populateInfo( int PWO_ID)
        {
            List<WOSyncLogDetails> logData = GetWoSyncLogDetails( PWO_ID);

            if (logData.Count == 0)
            {
                // SyncLogDetails is left as it was, so after a refresh that finds no rows the
                // previous list remains and only EmptyValues changes.
                EmptyValues = true;
                return;
            }
            else
            {
                EmptyValues = false;

                SyncLogDetails = logData;
            }
        }

        #endregion

        #region Data
        private List<WOSyncLogDetails> GetWoSyncLogDetails(int PWO_ID)
        {
            return syncLogRepo.searchFor(s => s.PWO_Id == PWO_ID).ToList();
        }
        #endregion
    }
}
