/*
 * Pushes locally queued contingency deletions for one work order to the server, removing each
 * queued row once the server accepts it. SyncNow(int, string) stores the work order id and
 * reference, loads that order's queued rows, records the sync action and sends a zero-count
 * notification. It then passes the rows to SyncNow(List), which calls the service for each row and
 * reports how many succeeded through SyncFinished(int). The list overload reads PWO_ID for logging
 * and offline removal, so the entry overload has to run first. CancelSync discards the queue and
 * its logged errors for a work order, and first re-reads its contingencies from the server when
 * the order is kept offline.
 */
namespace AlnoVik.Sync.SyncServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using AlnoVik.MvvM.Models;
    using AlnoVik.ServiceManager;
    using Enums;
    using Resx;
   
    using Interfaces;
    using AlnoVik.DL.SQLite.Tables;

    public class SyncDeleteContingency : IOfflineDataSync<DeleteContingencySyncTable>
    {
        /// <summary>
        /// Holds the queue of pending deletions; each instance creates its own repository.
        /// </summary>
        private readonly DeleteContingencyRepository _DeleteContingencyRepository = new DeleteContingencyRepository();
        /// <summary>
        /// Set by SyncNow(int, string) and used by the list overload for logs and offline removal
        /// instead of each row's PWO_Id.
        /// </summary>
        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            try
            {
                this.PWO_ID = PWO_ID;
                this.PWO_Ref = PWO_Ref;
                var data = _DeleteContingencyRepository.searchFor(wo => wo.PWO_Id == PWO_ID);
                // With nothing queued, no sync action is recorded and only a zero-count
                // notification goes out.
                if (data.Count > 0)
                {
                    await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.DeleteContingency);
                    SyncLogBase.Notify(ePWOActions.DeleteContingency, PWO_Ref, 0);
                    await SyncNow(data);
                    // Runs after the list overload, which catches its own exceptions, so the
                    // refresh is sent even when rows failed.
                    SyncLogBase.NotifySyncRefresh();
                }
                else
                    SyncFinished(0);
               
            }
            catch (Exception ex)
            {

            }

        }

        public async Task SyncNow(List<DeleteContingencySyncTable> data)
        {
            try
            {
                int syncedCount = 0;
                foreach (DeleteContingencySyncTable singleData in data)
                {//deleteContingency
                    // Rows are sent one at a time and awaited in order; an exception skips the
                    // remaining rows and SyncFinished.
                    string result =await ServiceManager.ContingencyServiceManager.DeleteContingency(singleData.SR_WO_Contingency_ID,singleData.PWO_Id);
                    // Operation goes through if no errors occured.
                    if (result == "success" || result.ToLower().Contains("not assigned"))
                    {
                        // The result counts as done when it is exactly "success" or contains "not
                        // assigned" in any case, e.g. "Not Assigned"; the row leaves the queue so
                        // it is not sent again.
                        await _DeleteContingencyRepository.deleteDataAsync(singleData);
                        syncedCount++;
                    }
                    else
                    {
                        // Any other result leaves the row queued for a later sync, marks the work
                        // order's log as failed and saves the server text as the detail.
                        await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                        await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails { Action = ePWOActions.DeleteContingency, PWO_Id = PWO_ID, SyncResult = result });
                    }

                    // The "not assigned" case also drops the whole work order from offline
                    // storage, after its row was removed above.
                    if (result.ToLower().Contains("not assigned"))
                    {
                        await ServiceManager.OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                    }

                }
                // Only removed rows are counted, so three queued rows with one failure notify a
                // count of 2.
                SyncFinished(syncedCount);
            }
            catch (Exception ex)
            {
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails { Action = ePWOActions.DeleteContingency, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
            }
        }

        public Task SyncNow(DeleteContingencySyncTable data)
        {
            throw new NotImplementedException();
        }

        public void SyncFinished()
        {
            throw new NotImplementedException();
        }

        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify(ePWOActions.DeleteContingency, PWO_Ref, syncedCount);
        }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }


        public Task SyncNow()
        {
            throw new NotImplementedException();
        }

        public async Task CancelSync(WorkOrderModel CurrentWorkOrder)
        {
            try
            {
                {
                    if (CurrentWorkOrder.Is_Available_Offline)
                    {
                        // For offline orders the server's contingency list replaces the local one
                        // before the queue is discarded.
                        var oContingency = await ContingencyServiceManager.ReadAllWOContingency(CurrentWorkOrder.PWO_Id);
                        var contigencyAssessMents = oContingency.Contingencies;
                        await OfflineDBDataManager.SaveWorkOrderContingencies(CurrentWorkOrder.PWO_Id, contigencyAssessMents);
                       

                    }

                    // Logged errors for this action go first, then every queued deletion for the
                    // order, so none is pushed later.
                    await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.DeleteContingency);
                    var data = _DeleteContingencyRepository.searchFor(x => x.PWO_Id == CurrentWorkOrder.PWO_Id);
                    if (data.Count > 0)
                    {
                        await _DeleteContingencyRepository.deleteAllDataAsync(data);
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
