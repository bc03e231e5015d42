/*
 * Uploads the miscellaneous documents queued offline for one work order to the document service,
 * one queued row at a time. SyncNow(int, string) stores the work order id and reference in
 * properties, loads the matching rows, marks the sync log and sends a progress notice, then passes
 * the rows to SyncNow(list). SyncFinished(int) and the error logging read those stored properties,
 * so the first overload sets them up for the rest. A successful upload links the row's placeholder
 * to the returned document id and deletes the row. CancelSync drops the queued rows for a work
 * order without uploading them.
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
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AlnoVik.Sync.SyncServices
{
    public class SyncAddMiscellaneous : IOfflineDataSync<AddMiscellaneousSyncTable>, IDisposable
    {
        /// <summary>
        /// Shared by both SyncNow overloads and CancelSync.
        /// </summary>
        private readonly AddMiscellaneousRepository _AddMiscellaneousRepository = new AddMiscellaneousRepository();
        public int PWO_ID { get; set; }

        public string PWO_Ref { get; set; }
        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            this.PWO_ID = PWO_ID;
            this.PWO_Ref = PWO_Ref;

            string strPWOId = PWO_ID.ToString();
            // pWoId is stored as text, so the id is converted first: PWO_ID 42 matches rows whose
            // pWoId is "42".
            List<AddMiscellaneousSyncTable> data = _AddMiscellaneousRepository.searchFor(wo => wo.pWoId == strPWOId);
         
            if (data.Count > 0)
            {
                await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.DocumentAddMiscellaneous);
                SyncLogBase.Notify(ePWOActions.DocumentAddMiscellaneous, PWO_Ref, 0);
                await SyncNow(data);
                SyncLogBase.NotifySyncRefresh();
            }
            else
            {
                // With nothing queued, only a zero-count notice is sent and the sync log is left
                // unchanged.
                SyncFinished(0);
            }
        }
        public async Task SyncNow(List<AddMiscellaneousSyncTable> data)
        {
            try
            {
                // Counts only rows that received a positive document id, and is reported by
                // SyncFinished.
                int count = 0;
                foreach (var item in data)
                {
                 
                        // Most fields are copied from the queued row, while isMiscellaneous is
                        // always true and sRDocScopeId is always 1.
                        string response = await DocumentServiceManager.AddMiscellaneous(new MiscellaneousAdd() { companyId = item.companyId, accessGroup = item.accessGroup
                            , creatorId = item.creatorId, isMiscellaneous = true, languageId = item.languageId, Owner = item.Owner, pWoId = item.pWoId,
                            sRDocName = item.sRDocName, sRDocCategoryId = item.sRDocCategoryId, sRDocScopeId = 1, lastUpdateId = item.lastUpdateId,
                            groupId = item.groupId , lastUpdateDate = item.lastUpdateDate});

                        int Document_Id = 0;

                        // not assigned.
                        if(response.ToLower().Contains("not assigned"))
                        {
                          // A "not assigned" reply, in any letter case, deletes the row and
                          // removes the work order from offline storage. Document_Id stays 0, so
                          // the failure branch below also runs for this row.
                          await _AddMiscellaneousRepository.deleteDataAsync(item);
                          await OfflineDBDataManager.DeleteWorkOrderFromOffline(PWO_ID, 1);
                        }
                        else
                        {
                          // A numeric reply such as "125" becomes the document id. A reply that is
                          // not a number makes int.Parse throw, which jumps to the catch block.
                          Document_Id = int.Parse(response);
                        }

                        if (Document_Id > 0)
                        {
                        DocumentPlaceholderRepository placeholderRepo = new DocumentPlaceholderRepository();
                            // The placeholder is found through the queued row's ID.
                            var placeholder = placeholderRepo.searchFor(db => db.AddMiscellaneousRepository_ID == item.ID).FirstOrDefault();
                            if (placeholder != null)
                            {
                                placeholder.SR_Document_Id = Document_Id;
                                // Clearing SavedOffline marks the placeholder as now held on the
                                // server.
                                placeholder.SavedOffline = false;
                                await placeholderRepo.editDataAsync(placeholder);
                            }
                            await _AddMiscellaneousRepository.deleteDataAsync(item);
                            count++;
                        }
                        else
                        {
                            DocumentUploadRepository db = new DocumentUploadRepository();
                            // On failure, any stored upload row for this item's placeholder is
                            // removed.
                            var placeholder = new DocumentPlaceholderRepository().searchFor(ph => ph.AddMiscellaneousRepository_ID == item.ID).FirstOrDefault();
                            // With no placeholder there is no upload row to look up.
                            var file = placeholder == null ? null : db.searchFor(fileRow => fileRow.DocumentPlaceholderModel_Id == placeholder.Id).FirstOrDefault();
                            if (file != null)
                                await db.deleteDataAsync(file);
                            await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                            await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.DocumentAddMiscellaneous, PWO_Id = PWO_ID, SyncResult = AppResources.NotSaved });
                        }
                    
                }
                SyncFinished(count);
            }
            catch (Exception)
            {
                // An exception ends the loop, so later rows stay queued and SyncFinished is not
                // called.
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails() { Action = ePWOActions.DocumentAddMiscellaneous, PWO_Id = PWO_ID, SyncResult = AppResources.ATLASException });
                
            }
        }
        public void SyncFinished()
        {
            // Callers must use the SyncFinished(int) overload.
            throw new NotSupportedException();
        }

        public void SyncFinished(int syncedCount)
        {
            // PWO_Ref is null here unless SyncNow(int, string) set it first.
            SyncLogBase.Notify(ePWOActions.DocumentAddMiscellaneous, PWO_Ref, syncedCount);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public Task SyncNow()
        {
            // Only the SyncNow overloads that take parameters do any work.
            throw new NotSupportedException();
        }
        public async Task CancelSync(WorkOrderModel CurrentWorkOrder)
        {
            // save the latest workorder in cache if it's a workorder available offline
            if (CurrentWorkOrder.Is_Available_Offline)
            {
                // For a work order kept offline, its document scope and documents are saved to the
                // local database again before the queue is cleared.
                await new OfflineDBDataManager().insertDataInDocumentScopeOffline(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(AlnoVik.ServiceManager.CurrentUser.CompanyId), null, Convert.ToInt32(CurrentWorkOrder.Site_A_ID));
                await new OfflineDBDataManager().SaveWODocumentsInDB(CurrentWorkOrder.PWO_Id,
                CurrentWorkOrder.Master_Missions_ID, null, Convert.ToInt32(AlnoVik.ServiceManager.CurrentUser.CompanyId), CurrentWorkOrder.WO_Ref);
            }

            // The pending log entry for this action is removed before the queued rows are deleted.
            await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.DocumentAddMiscellaneous);

            //get the miscellaneous data of that workorder and delete it
            string strWoId = CurrentWorkOrder.PWO_Id.ToString();
            List<AddMiscellaneousSyncTable> data = _AddMiscellaneousRepository.searchFor(ms => ms.pWoId == strWoId);
            if (data.Count > 0)
                await _AddMiscellaneousRepository.deleteAllDataAsync(data);
        }
    }
}
