/*
 * Replays milestone edits made offline for one work order against the server. SyncNow with a work
 * order id loads the pending MilestonesOfflineTable rows, marks the work order's sync action and
 * sends a start notice. It then pushes each row through
 * MilestonesServiceManager.ChangeMilestoneData and finally asks for a refresh. Rows the server
 * accepts are deleted locally; the others stay and an error is logged for the work order.
 * CancelSync drops the pending rows and the milestone sync log, first reloading the server's
 * milestones into the offline store when the work order is kept offline.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.Helpers;
using AlnoVik.Interfaces;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.Sync.SyncServices
{
    public class SyncMilestones : IOfflineDataSync<MilestonesOfflineTable>, IDisposable
    {
        /// <summary>
        /// Set by the first SyncNow overload and read by the list overload and by SyncFinished. If
        /// the list overload runs first, they see 0 and null.
        /// </summary>
        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        MilestonesOfflineRepository milestonesOfflineRepo;
        public SyncMilestones()
        {
            milestonesOfflineRepo = new MilestonesOfflineRepository();
        }

        /// <summary>
        /// Syncs the milestone changes stored offline for the work order
        /// </summary>
        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            this.PWO_ID = PWO_ID;
            this.PWO_Ref = PWO_Ref;
            List<MilestonesOfflineTable> milestones = milestonesOfflineRepo.searchFor(ms => ms.PWO_Id == PWO_ID);
            if (milestones.Count > 0)
            {
                await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.Milestones);
                // Sends a start notice with a count of 0 before any row is sent.
                SyncLogBase.Notify(ePWOActions.Milestones, PWO_Ref, 0);
                await SyncNow(milestones);
                SyncLogBase.NotifySyncRefresh();
            }
            else
                SyncFinished(0);
        }

        /// <summary>
        /// Sends rows in list order and keeps going after a rejected row. An exception anywhere
        /// ends the loop, logs the generic exception text and skips SyncFinished.
        /// </summary>
        public async Task SyncNow(List<MilestonesOfflineTable> data)
        {
            try
            {
                int syncedCount = 0;

                foreach (var item in data)
                {
                    string ActualDateVal = "";
                    string StatusVal = "";
                    string CommentVal = "";
                    // Maps one edit to the three values the service takes. An ActualDate edit
                    // sends the date, plus status Done when the date is non-empty. A Status edit
                    // sends CurrentStatus, with NewValue as the comment. A Comment edit sends only
                    // the comment, and any other Action sends three empty strings.
                    if (item.Action == "ActualDate")
                    {
                        ActualDateVal = item.NewValue;
                        if (ActualDateVal != "")
                        {
                            StatusVal = "Done";
                        }
                    }
                    else if (item.Action == "Status")
                    {
                        StatusVal = item.CurrentStatus;
                        CommentVal = item.NewValue;
                    }
                    else if (item.Action == "Comment")
                    {
                        CommentVal = item.NewValue;
                    }
                    // For example, a Status row with CurrentStatus Hold and NewValue waiting sends
                    // (its milestone id, "", "Hold", "waiting", PWO_ID).
                    string result = await MilestonesServiceManager.ChangeMilestoneData(item.Subco_WO_Milestone_Id, ActualDateVal, StatusVal, CommentVal, PWO_ID);
                    // The reply is lowered before matching, so the check ignores case. A reply
                    // containing not assigned also counts as handled, so its row is deleted rather
                    // than retried. A null reply throws here and ends up in the catch block.
                    if (result.ToLower().Contains("success") || result.ToLower().Contains("not assigned"))//Success
                    {
                        await milestonesOfflineRepo.deleteDataAsync(item);
                        syncedCount++;
                    }
                    else
                    {
                        // A rejected row stays in the offline table, so a later sync sends it
                        // again.
                        await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                        await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.Milestones, PWO_Id = PWO_ID, SyncResult = result });
                    }
                    if (result.ToLower().Contains("not assigned"))
                    {
                        // When the server says the work order is not assigned, the whole work
                        // order is removed from the offline store.
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(this.PWO_ID);
                    }
                }
                // Reports only accepted rows: if 3 of 5 are accepted, the count is 3.
                SyncFinished(syncedCount);
            }
            catch (Exception ex)
            {
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.Milestones, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
            }
        }

        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify(ePWOActions.Milestones, PWO_Ref, syncedCount);
        }

        public async Task CancelSync(AlnoVik.MvvM.Models.WorkOrderModel CurrentWorkOrder)
        {
            // Reloads the server's milestones into the offline copy only for a work order that is
            // kept offline.
            if (CurrentWorkOrder.Is_Available_Offline)
            {
                var dataToSave = await MilestonesServiceManager.ReadWorkOrderMilestones(CurrentWorkOrder.PWO_Id);
                await OfflineDBDataManager.SaveWorkOrderMilestones(CurrentWorkOrder.PWO_Id, dataToSave);
            }

            // Clears the milestone sync log and then the pending rows for this work order, so a
            // later sync has nothing to replay.
            await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.Milestones);
            List<MilestonesOfflineTable> milestones = milestonesOfflineRepo.searchFor(ms => ms.PWO_Id == CurrentWorkOrder.PWO_Id);
            if (milestones.Count > 0)
                await milestonesOfflineRepo.deleteAllDataAsync(milestones);
        }

        /// <summary>
        /// No resources are released here; Dispose only suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
