/*
 * Syncs work orders to the server from a local sync log, one action type or all of them per pass.
 * SyncAll first deletes log entries that finished without errors. For each remaining entry whose
 * work order is not marked offline, it calls ExecuteWOLog with false, runs the chosen action
 * syncers, then calls ExecuteWOLog with true, notifying listeners after each call. Once every
 * entry is done it flushes the sync logger and signals completion. CancelAction sends a cancel to
 * a single action's syncer and deletes the work order's log once no detail log remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using AlnoVik.Sync.SyncServices;
using Plugin.Connectivity;

namespace AlnoVik.Sync
{
    /// <summary>
    /// Every member except Dispose is static, so an instance holds no state; Dispose only
    /// suppresses finalization.
    /// </summary>
    public class SyncCallRegistration : IDisposable
    {
        private static SyncSender syncSender = new SyncSender("Registration");

        private static WOSyncLogRepository woSyncLogRepo = new WOSyncLogRepository();

        /// <summary>
        /// One syncer per action, created once and shared by SyncAll and CancelAction for the life
        /// of the process.
        /// </summary>
        private static SyncMilestones _SyncMilestones = new SyncMilestones();
        private static SyncAddContingency _SyncAddContingency = new SyncAddContingency();
        private static SyncDeleteContingency _SyncDeleteContingency = new SyncDeleteContingency();
        private static SyncAddMiscellaneous _SyncAddMiscellaneous = new SyncAddMiscellaneous();
        private static SyncDocumentUpload _SyncDocumentUpload = new SyncDocumentUpload();
        private static SyncDocumentAcknowldge _SyncDocumentAcknowldge = new SyncDocumentAcknowldge();
        private static SyncDocumentSubmit _SyncDocumentSubmit = new SyncDocumentSubmit();

        private static WorkOrderRepository workOrderRepo = new WorkOrderRepository();


        /// <summary>
        /// Being async void, callers cannot await this or see its exceptions; any exception stops
        /// the remaining entries and is handled only by the catch below.
        /// </summary>
        public static async void SyncAll(ePWOActions WOAction)
        {
            try
            {
                var WOSyncLogList = woSyncLogRepo.GetAll();
                if (WOSyncLogList != null && WOSyncLogList.Count > 0)
                {
                    // Only entries with IsFinished true and IsFinishedWithErrors false are purged;
                    // entries that finished with errors stay and are synced again in the loop
                    // below.
                    List<WOSyncLog> FinishedWOSyncLogList = WOSyncLogList.Where(wo => wo.IsFinished && !wo.IsFinishedWithErrors).ToList();
                    foreach (var workOrder in FinishedWOSyncLogList)
                    {
                        await woSyncLogRepo.deleteDataAsync(workOrder);
                    }
                }


                // The log is read again after the deletions, so the loop sees only entries that
                // are unfinished or finished with errors.
                var RemainingWOSyncLogList = woSyncLogRepo.GetAll();
                if (RemainingWOSyncLogList != null && RemainingWOSyncLogList.Count > 0)
                {
                    var workOrderRepository = new WorkOrderRepository();
                    foreach (var workOrder in RemainingWOSyncLogList)
                    {
                        // A log entry with no matching work order leaves PWO null and is still
                        // synced; only a found work order with Is_Online_Mode false is skipped.
                        var PWO = workOrderRepository.searchFor(wo => wo.PWO_Id == workOrder.PWO_Id).FirstOrDefault();
                        if (PWO != null && PWO.Is_Online_Mode == false)
                            continue;

                        await SyncLogBase.ExecuteWOLog(workOrder.PWO_Id, false);

                        SyncLogBase.NotifySyncRefresh();

                        // All runs the seven syncers one after another in this fixed order; any
                        // other listed action runs just its own syncer, and an unlisted value runs
                        // none but still gets both log calls.
                        switch (WOAction)
                        {
                            case ePWOActions.All:
                                await _SyncMilestones.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncAddContingency.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncDeleteContingency.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncAddMiscellaneous.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncDocumentUpload.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncDocumentAcknowldge.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                await _SyncDocumentSubmit.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.Milestones:
                                await _SyncMilestones.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.AddContingency:
                                await _SyncAddContingency.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.DeleteContingency:
                                await _SyncDeleteContingency.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.DocumentAddMiscellaneous:
                                await _SyncAddMiscellaneous.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.DocumentUpload:
                                await _SyncDocumentUpload.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.DocumentAcknowldge:
                                await _SyncDocumentAcknowldge.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                            case ePWOActions.DocumentSubmit:
                                await _SyncDocumentSubmit.SyncNow(workOrder.PWO_Id, workOrder.PWO_Ref);
                                break;
                        }

                        await SyncLogBase.ExecuteWOLog(workOrder.PWO_Id, true);
                        
                        SyncLogBase.NotifySyncRefresh();

                    }
                }
                // This runs even when the log was empty, so the logger is flushed and completion
                // is signalled on every successful pass.
                await new SyncLogger().SyncNow();

                SyncLogBase.NotifyFinished();

            }
            catch (Exception ex)
            {
                // The error is reported only while the device has a connection; offline, it is
                // silently dropped.
                if (CrossConnectivity.Current.IsConnected)
                    await LoggerServiceManager.Log(ex);
            }

        }

        public static async Task CancelAction(int PWO_ID, ePWOActions WOAction)
        {
            // If no work order matches, PWOContainer is null and is passed to CancelSync
            // unchanged.
            var PWOContainer = workOrderRepo.searchFor(wo => wo.PWO_Id == PWO_ID).FirstOrDefault();
            // ePWOActions.All has no case here, so cancelling it calls no syncer and only the log
            // check below runs.
            switch (WOAction)
            {
                case ePWOActions.Milestones:
                    await _SyncMilestones.CancelSync(PWOContainer);
                    break;
                case ePWOActions.AddContingency:
                    await _SyncAddContingency.CancelSync(PWOContainer);
                    break;
                case ePWOActions.DeleteContingency:
                    await _SyncDeleteContingency.CancelSync(PWOContainer);
                    break;
                case ePWOActions.DocumentAddMiscellaneous:
                    await _SyncAddMiscellaneous.CancelSync(PWOContainer);
                    break;
                case ePWOActions.DocumentUpload:
                    await _SyncDocumentUpload.CancelSync(PWOContainer);
                    break;
                case ePWOActions.DocumentAcknowldge:
                    await _SyncDocumentAcknowldge.CancelSync(PWOContainer);
                    break;
                case ePWOActions.DocumentSubmit:
                    await _SyncDocumentSubmit.CancelSync(PWOContainer);
                    break;
            }

            // The work order's whole log is removed only when ReadExistsLog returns null;
            // otherwise it is left for the next SyncAll pass.
            var remainingDetailLog = SyncLogDetailsBase.ReadExistsLog(PWO_ID);
            if (remainingDetailLog == null)
            {
                await SyncLogBase.DeleteLog(PWO_ID);
            }

        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

    }

}
