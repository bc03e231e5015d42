/*
 * Queued document submissions for a work order are sent to the server and removed from the local
 * queue once accepted. SyncNow(int, string) stores the work order id and ref in properties, loads
 * that order's queued rows, marks the sync action, and sends a starting notification. It then
 * hands the rows to the list overload. That overload takes each row's version id from its
 * placeholder, submits it, and on success marks the placeholder and deletes the row. Its log
 * entries and final notification read the PWO_ID and PWO_Ref properties set by the first overload.
 * CancelSync discards pending submissions instead of sending them.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.Interfaces;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.Sync.SyncServices
{
    public class SyncDocumentSubmit : IOfflineDataSync<DocumentSubmit_Table>, IDisposable
    {
        /// <summary>
        /// One repository instance serves both SyncNow overloads and CancelSync, so they all read
        /// and delete the same queue.
        /// </summary>
        private readonly DocumentSubmitRepository _DocumentSubmitRepository = new DocumentSubmitRepository();

        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            this.PWO_ID = PWO_ID;
            this.PWO_Ref = PWO_Ref;

            // Only rows for this work order are loaded; an empty result skips the notification and
            // the sync entirely.
            var data = _DocumentSubmitRepository.searchFor(wo => wo.PWO_ID == PWO_ID);

            if (data.Count > 0)
            {
                await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.DocumentSubmit);
                // The count of 0 marks the start; SyncFinished later reports how many items were
                // accepted.
                SyncLogBase.Notify(ePWOActions.DocumentSubmit, PWO_Ref, 0);
                await SyncNow(data);
            }
        }

        /// <summary>
        /// Sync all Workorder documents 
        /// </summary>
        /// <param name="data">List of DocumentSubmit_Table</param>
        public async Task SyncNow(List<DocumentSubmit_Table> data)
        {
            try
            {
                DocumentPlaceholderRepository documentplaceholderRepo = new DocumentPlaceholderRepository();
                int syncCount = 0;
                foreach (DocumentSubmit_Table item in data)
                {
                    DocumentPlaceholderModel doc = documentplaceholderRepo.searchFor(db => db.Id == item.DocumentPlaceholderModel_Id).FirstOrDefault();
                    // Without its placeholder the item is sent with the version id it was queued with.
                    if (doc != null)
                        item.SR_Document_Version_ID = doc.SR_Document_Version_ID;


                    var response = await DocumentServiceManager.SubmitDocument(item.SR_Document_Version_ID, item.PWO_ID);
                    // A reply containing "not assigned", in any letter case, removes the offline
                    // data for the PWO_ID property's work order. It is then treated as success
                    // ("1"), so the queued row is still deleted.
                    if (response.ToLower().Contains("not assigned"))
                    {
                        //need to delete it from offline
                        await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);

                        response = "1";
                    }
                    // Any reply parsing to a positive number counts as accepted; a zero or
                    // negative reply leaves the row queued and logs the reply text.
                    if (int.Parse(response) > 0)
                    {
                        if (doc != null)
                        {
                            doc.SR_Document_Approval_Status_Id = 2; // submit
                            await documentplaceholderRepo.editDataAsync(doc);
                        }
                        // The row is deleted only after acceptance, so failed items remain for a
                        // later run.
                        await _DocumentSubmitRepository.deleteDataAsync(item);
                        syncCount++;
                    }
                    else
                    {
                        await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                        await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.DocumentSubmit, PWO_Id = PWO_ID, SyncResult = response });
                    }
                }
                // syncCount counts accepted items only; for example, three rows with two accepted
                // notify 2.
                SyncFinished(syncCount);
                documentplaceholderRepo = null;
            }
            catch (Exception)
            {
                // An exception ends the loop, so SyncFinished is not called and a single generic
                // error is logged. Rows already accepted stay deleted, and the rest stay queued.
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.DocumentSubmit, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
            }
        }


        public void SyncFinished()
        {
            throw new NotImplementedException();
        }
        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify(ePWOActions.DocumentSubmit, PWO_Ref, syncedCount); ;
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
            // Only work orders available offline get their documents saved and loaded again
            // through OfflineDBDataManager.
            if (CurrentWorkOrder.Is_Available_Offline)
            {
                await new OfflineDBDataManager().SaveWODocumentsInDB(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, null, Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.WO_Ref);
                await new OfflineDBDataManager().getWoDocuments(CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentWorkOrder.Site_A_ID), Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.PWO_Id, CurrentWorkOrder.WO_Ref);
            }
            // The log entries and queued rows are cleared for every work order, whether or not it
            // is available offline.
            await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.DocumentSubmit);
            var data = _DocumentSubmitRepository.searchFor(ms => ms.PWO_ID == CurrentWorkOrder.PWO_Id);
            if (data.Count > 0)
                await _DocumentSubmitRepository.deleteAllDataAsync(data);
        }
    }
}
