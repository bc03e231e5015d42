/*
 * Sends queued document acknowledgements for one work order to the server, removing each queued
 * row once the server accepts it. SyncNow(int, string) stores the work order id and reference,
 * loads that order's queued rows, records the sync action and sends a zero-count notification. It
 * then passes the rows to SyncNow(List), which acknowledges each document as the current user and
 * company and reports the success count through SyncFinished(int). PWO_ID set by the entry
 * overload is reused for logging and offline removal, so the call order matters. CancelSync
 * discards the queue and its logged errors, first reloading the order's document data from the
 * server when it is kept offline.
 */
namespace AlnoVik.Sync.SyncServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    
    using AlnoVik.ServiceManager;
    using AlnoVik.DL.SQLite.Tables;
    using Enums;
    using Resx;
   
    using Interfaces;
    using AlnoVik.MvvM.Models;

    public class SyncDocumentAcknowldge : IOfflineDataSync<DocumentAcknowldgeModel>
    {
        /// <summary>
        /// Holds the queue of pending acknowledgements; each instance creates its own repository.
        /// </summary>
        private readonly DocumentAcknowldgeRepository _DocumentAcknowldgeRepository = new DocumentAcknowldgeRepository();
        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            try
            {
                this.PWO_ID = PWO_ID;
                this.PWO_Ref = PWO_Ref;
                var data = _DocumentAcknowldgeRepository.searchFor(wo => wo.Pwo_id == PWO_ID);
                // With nothing queued, no sync action is recorded and only a zero-count
                // notification goes out.
                if (data.Count > 0)
                {
                    await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.DocumentAcknowldge);
                    SyncLogBase.Notify(ePWOActions.DocumentAcknowldge, PWO_Ref, 0);
                    await SyncNow(data);
                    // The list overload catches its own exceptions, so this refresh is sent even
                    // when rows failed.
                    SyncLogBase.NotifySyncRefresh();
                }
                else
                    SyncFinished(0);
               
            }
            catch (Exception ex)
            {

            }

        }

        public async Task SyncNow(List<DocumentAcknowldgeModel> data)
        {
            try
            {
                int syncedCount = 0;
                foreach (DocumentAcknowldgeModel singleData in data)
                {
                    // Each call uses the signed-in user's id and company id together with the
                    // row's document and work order ids; rows are awaited in order, and an
                    // exception skips the remaining rows.
                    string result = await ServiceManager.DocumentServiceManager.AcknowledgeDocument(ServiceManager.CurrentUser.UserId, singleData.Sr_Doc_Subco_Id,Convert.ToInt32(ServiceManager.CurrentUser.CompanyId),singleData.Pwo_id);
                    // Operation goes through if no errors occured.
                    if (result.Contains("1")||result.ToLower().Contains("not assigned"))
                    {
                        // Any result containing the character "1", or "not assigned" in any case,
                        // counts as done, e.g. "1" or "Not assigned"; the row leaves the queue and
                        // is counted.
                        await _DocumentAcknowldgeRepository.deleteDataAsync(singleData);
                        syncedCount++;
                    }
                    else
                    {
                        // Other results leave the row queued for a later sync, mark the work
                        // order's log as failed and save the server text as the detail.
                        await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                        await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails { Action = ePWOActions.DocumentAcknowldge, PWO_Id = PWO_ID, SyncResult = result });
                    }
                    if (result.ToLower().Contains("not assigned"))
                    {
                        // The "not assigned" case also drops the whole work order from offline
                        // storage, using PWO_ID rather than the row's Pwo_id.
                        await ServiceManager.OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                    }


                }
                // With three rows and one failure the count reported is 2.
                SyncFinished(syncedCount);
            }
            catch (Exception ex)
            {
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                // An exception saves a generic error text in place of a server message.
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails { Action = ePWOActions.DocumentAcknowldge, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
            }
        }

        public void SyncFinished()
        {
            throw new NotImplementedException();
        }

        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify(ePWOActions.DocumentAcknowldge, PWO_Ref, syncedCount);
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
                        
                        // Reloads the document scope and the documents through new
                        // OfflineDBDataManager instances before the queue is discarded.
                        await new OfflineDBDataManager().insertDataInDocumentScopeOffline(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(ServiceManager.CurrentUser.CompanyId), null, Convert.ToInt32(CurrentWorkOrder.Site_A_ID));
                        await new OfflineDBDataManager().SaveWODocumentsInDB(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, null, Convert.ToInt32(ServiceManager.CurrentUser.CompanyId), CurrentWorkOrder.WO_Ref);

                    }

                    // Logged errors for this action go first, then every queued acknowledgement
                    // for the order, so none is sent later.
                    await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.DocumentAcknowldge);
                    var data = _DocumentAcknowldgeRepository.searchFor(x => x.Pwo_id == CurrentWorkOrder.PWO_Id);
                    if (data.Count>0)
                    {
                        await _DocumentAcknowldgeRepository.deleteAllDataAsync(data);
                    }
                }

            }
            catch (Exception ex)
            {

            }
        }
    }
}
