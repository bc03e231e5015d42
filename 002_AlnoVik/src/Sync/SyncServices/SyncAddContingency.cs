/*
 * Pushes the contingency records queued on the device for one work order to the server, and clears
 * each one once the server accepts it. SyncNow(int, string) stores the work order id and reference
 * in properties and loads the matching queued rows. With no rows it reports zero; otherwise it
 * hands the rows to the list overload, which calls the service once per row, deletes accepted rows
 * and logs rejected ones. CancelSync refreshes offline contingencies from the server, drops the
 * log entry and discards the queued rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Interfaces;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using AlnoVik.MvvM.Models;
using Acr.UserDialogs;
using AlnoVik.Enums;

namespace AlnoVik.Sync.SyncServices
{
    /// <summary>
    /// Add Contingency Sync Service
    /// 
    /// Implementation of the Sync using the interface IOfflineDataSync.
    /// </summary>
    public class SyncAddContingency : IOfflineDataSync<AddContingencySyncTable>, IDisposable
    {
        /// <summary>
        /// The list overload and SyncFinished read these for logging and notifications. Calling the
        /// list overload directly leaves them at their last values, which are 0 and null on a new
        /// instance.
        /// </summary>
        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        //Members                    
        private readonly AddContingencyRepository _AddContingencyRepository = new AddContingencyRepository();
     
        public async Task SyncNow(int PWO_ID,string PWO_Ref)
        {
            this.PWO_Ref = PWO_Ref;
            this.PWO_ID = PWO_ID;

            // The table keeps PWO_ID as a string, so the id is converted before the query; for
            // example, 1234 matches rows holding "1234".
            string strPWOId = PWO_ID.ToString();
            List<AddContingencySyncTable> data = _AddContingencyRepository.searchFor(ms => ms.PWO_ID == strPWOId);

            if (data.Count > 0)
            {
                await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.AddContingency);
                // A count of 0 is announced before the push; the list overload then reports the
                // real count through SyncFinished.
                SyncLogBase.Notify(ePWOActions.AddContingency, PWO_Ref, 0);
                await SyncNow(data);
                SyncLogBase.NotifySyncRefresh();
                return;
            }

            // With no queued rows the server is never called and zero is reported.
            SyncFinished(0);
        }

        /// <summary>
        /// Sync pending contingency data to the server
        /// </summary>
        /// <returns></returns>
        public async Task SyncNow(List<AddContingencySyncTable> data)
        {
            try
            {
                int syncedCount = 0;

                foreach (AddContingencySyncTable tbl in data)
                {
                    string result = await ContingencyServiceManager.AddWOContingency(
                                                                    tbl.CREATOR_EMAIL,
                                                                    tbl.Project_Service_ID,
                                                                    tbl.Project_Service_Slip_ID,
                                                                    tbl.Failure_Date,
                                                                    tbl.Requested_additional_service,
                                                                    Convert.ToString(tbl.QTY),
                                                                    tbl.Subco_comment,
                                                                    tbl.Failure_Type, 
                                                                    tbl.PWO_ID);

                    // A row counts as synced and leaves the queue on either exact, case-sensitive
                    // success code, or on a reply containing "not assigned" in any letter case.
                    if (result == "SuccessInsert_FailureUpdate" || result == "SuccessInsert_SuccessUpdate" || result.ToLower().Contains("not assigned"))
                    {
                        await _AddContingencyRepository.deleteDataAsync(tbl);
                        syncedCount++;
                    }
                    else
                    {
                        // Rejected rows stay queued for a later attempt, and the server's reply is
                        // saved in the log.
                        await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                        await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails(){ Action = ePWOActions.AddContingency, PWO_Id = PWO_ID, SyncResult = result });
                    }

                    // This removes the whole work order from the offline store, and it runs for
                    // every row that gets such a reply.
                    if (result.ToLower().Contains("not assigned"))
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                }

                // Rejected rows are not counted; for example, three rows with one rejected reports
                // 2.
                SyncFinished(syncedCount);
            }
            catch (Exception)
            {
                // An exception ends the loop without calling SyncFinished. Rows already deleted
                // stay deleted, and the remaining rows stay queued.
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.AddContingency, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
            }

        }

        /// <summary>
        /// Send Sync finished message (Sends result of contingency sync to Sync popup)
        /// </summary>
        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify(ePWOActions.AddContingency, PWO_Ref, syncedCount);
        }


        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only finalization is suppressed; nothing else is released.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancels a sync
        /// </summary>
        /// <param name="CurrentWorkOrder"> <see cref="AlnoVik.MvvM.Models.WorkOrderModel"/> </param>
        /// <returns></returns>
        public async Task CancelSync(WorkOrderModel CurrentWorkOrder)
        {
            // Only work orders kept offline get the server's contingency list saved over their
            // offline copy.
            if (CurrentWorkOrder.Is_Available_Offline)
            {
                var root = await ContingencyServiceManager.ReadAllWOContingency(CurrentWorkOrder.PWO_Id);
                var Contingencies = root.Contingencies;
                await OfflineDBDataManager.SaveWorkOrderContingencies(CurrentWorkOrder.PWO_Id, Contingencies);
            }

            await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.AddContingency);

            string pwoStr = CurrentWorkOrder.PWO_Id.ToString();
            List<AddContingencySyncTable> lstSyncData = _AddContingencyRepository.searchFor(cn => cn.PWO_ID == pwoStr);

            // Unsent contingencies for this work order are discarded, so they are never pushed.
            if (lstSyncData.Count > 0)
                await _AddContingencyRepository.deleteAllDataAsync(lstSyncData);
        }
    }
}
