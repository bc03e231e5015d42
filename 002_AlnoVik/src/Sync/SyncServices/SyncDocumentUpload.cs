/*
 * Uploads document uploads queued offline for one work order and records the outcome in the sync
 * log. SyncNow(int, string) stores the work order id and reference in properties, loads that work
 * order's queued rows, marks the sync action, runs the list overload and then requests a sync
 * refresh. The list overload reads those properties for its logging, so it depends on them being
 * set first. For each row it sends either a link or the stored file bytes. On success it writes
 * the returned version id into the matching placeholder and deletes the queued row; on failure it
 * logs an error. CancelSync refreshes offline document data and discards the queued rows and their
 * log details.
 */
namespace AlnoVik.Sync.SyncServices
{
    using AlnoVik.DL.SQLite;
    using AlnoVik.DL.SQLite.Tables;
    using AlnoVik.Enums;
    using AlnoVik.Interfaces;
    using AlnoVik.MvvM.Models;
    using AlnoVik.Resx;
    using AlnoVik.ServiceManager;
    using Sync;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using static AlnoVik.ServiceManager.OfflineDBDataManager;
    using Xamarin.Forms;
    using Resx;

    public class SyncDocumentUpload : IOfflineDataSync<DocumentUpload_Sync>
    {
        /// <summary>
        /// Queue of pending upload rows, read here, deleted from after each successful upload and
        /// cleared by CancelSync.
        /// </summary>
        private readonly DocumentUploadRepository _DocumentUploadRepository = new DocumentUploadRepository();

        /// <summary>
        /// Set by SyncNow(int, string); until then it is 0, which the list overload would use for
        /// its logs and offline delete.
        /// </summary>
        public int PWO_ID { get; set; }
        public string PWO_Ref { get; set; }

        public async Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            this.PWO_ID = PWO_ID;
            this.PWO_Ref = PWO_Ref;
            var data = _DocumentUploadRepository.searchFor(wo => wo.wo_id == PWO_ID);
            if (data.Count > 0)
            {
                // The work order is marked as being in the document upload action and reported
                // with 0 synced before any upload starts.
                await SyncLogBase.ChangeWOSyncAction(PWO_ID, ePWOActions.DocumentUpload);
                SyncLogBase.Notify(ePWOActions.DocumentUpload,PWO_Ref, 0);

                await SyncNow(data); // sync for documents

                SyncLogBase.NotifySyncRefresh();
            }
            else //zero maintenance clean
            {
                // With nothing queued, only a zero count is reported; the action and log are left
                // untouched.
                SyncFinished(0);
            }
        }
        public async Task SyncNow(List<DocumentUpload_Sync> data)
        {

            try
            {
                int syncedItems = 0;
                
                DocumentPlaceholderRepository _DocumentPlaceholderRepository = new DocumentPlaceholderRepository();
                foreach (var item in data)
                {
                    // Rows whose placeholder is not found are skipped without upload, deletion or
                    // logging, so they stay queued.
                    var documentPlaceholderModel = _DocumentPlaceholderRepository.searchFor(db=>db.Id == item.DocumentPlaceholderModel_Id).FirstOrDefault(); 
                    if (documentPlaceholderModel != null)
                    {
                        // A negative sr_doc_id is replaced by the placeholder's SR_Document_Id
                        // before sending.
                        if (item.sr_doc_id < 0)
                        {
                            item.sr_doc_id = documentPlaceholderModel.SR_Document_Id;
                        }
                        bool uploadSucceeded = false;
                        // The version is raised by the number of uploads queued before this one for
                        // the same placeholder, e.g. stored version 3 after two of them is sent as
                        // 5; other documents do not count.
                        item.version = item.version + data.TakeWhile(d => d != item).Count(d => d.DocumentPlaceholderModel_Id == item.DocumentPlaceholderModel_Id);
                        if (item.is_link)
                        {
                            // Link uploads send document_link with no file content, group "153"
                            // and the link flag set.
                            var response = await DocumentServiceManager.UploadDocument(new DocumentUploadLinkModelOnline(item.sr_doc_id, item.sr_doc_def_id, CurrentUser.UserId, item.version, item.edition, item.description, item.wo_id, "153", true, "", "", item.document_link,item.Scope));
                            // A response containing "not assigned", in any letter case, removes
                            // the work order from offline storage (kind 1) and is then treated as
                            // the success value "1", so the placeholder gets version id 1 and the
                            // row is deleted.
                            if (response.ToLower().Contains("not assigned"))
                            {
                                await DeleteWorkOrderFromOffline(PWO_ID, 1);// 1 workOrder // 2 MaintenanceSite
                                response = "1";
                            }
                            // Any other response is parsed as a number; a positive value is the
                            // new document version id.
                            if (int.Parse(response) > 0)
                            {
                                documentPlaceholderModel.version = item.version;

                                documentPlaceholderModel.SR_Document_Version_ID = int.Parse(response);
                                await _DocumentPlaceholderRepository.editDataAsync(documentPlaceholderModel); // update place holder to Synced
                                uploadSucceeded = true;
                            }
                        }
                        else
                        {
                            var docBytes = item.FileBytes;
                            // File uploads send the stored bytes with is_link false and an empty
                            // link.
                            var response = await DocumentServiceManager.UploadDocument(new UploadDocumentModel { sr_doc_id = item.sr_doc_id, sr_doc_def_id = item.sr_doc_def_id, sr_uploader_id = CurrentUser.UserId, version = item.version, edition = item.edition, description = item.description, wo_id = item.wo_id, group_id = "153", is_link = false, document_name = item.document_name, document_stream = docBytes, document_link = "", document_placeHolderType = item.Scope });
                            if (response.ToLower().Contains("not assigned"))
                            {
                                
                                await DeleteWorkOrderFromOffline(PWO_ID, 1);// 1 workOrder // 2 MaintenanceSite
                                response = "1";
                            }
                            //then save history version id
                            if (response != null && int.Parse(response) > 0)
                            {
                                documentPlaceholderModel.version = item.version;

                                documentPlaceholderModel.SR_Document_Version_ID = int.Parse(response);
                                await _DocumentPlaceholderRepository.editDataAsync(documentPlaceholderModel); // update place holder to Synced
                                uploadSucceeded = true;
                            }
                        }

                        //delete sync document if it's synced sucessfully
                        if (uploadSucceeded)
                        {
                            await _DocumentUploadRepository.deleteDataAsync(item);
                            syncedItems++;
                        }
                        else
                        {
                            await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                            await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails
                            {
                                Action = ePWOActions.DocumentUpload,
                                PWO_Id = PWO_ID,
                                SyncResult = AppResources.NotUploaded
                            });
                        }
                    }
                }
                // The reported count is the number of rows uploaded and deleted in this run.
                SyncFinished(syncedItems);
                _DocumentPlaceholderRepository = null;
            }
            catch (Exception ex)
            {

                // An exception ends the loop and skips SyncFinished; rows already uploaded stay
                // deleted, and the work order log gets an exception detail.
                await SyncLogBase.UpdateLogWithError(PWO_ID, true);
                await SyncLogDetailsBase.SaveLog(new WOSyncLogDetails
                {
                    Action = ePWOActions.DocumentUpload,
                    PWO_Id = PWO_ID,
                    SyncResult = AppResources.ATLASException
                });
            }
        }

       

        /// <summary>
        /// Not supported; completion is reported through the count overload.
        /// </summary>
        public void SyncFinished()
        {
            throw new NotSupportedException();
        }
        public void SyncFinished(int syncedCount)
        {
            // Reports the count under the document upload action and the work order reference.
            SyncLogBase.Notify(ePWOActions.DocumentUpload,PWO_Ref, syncedCount);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public Task SyncNow()
        {
            throw new NotSupportedException();
        }


        private void SubmitVersion(DocumentSubmit_Table data)
        {
        }

        public async Task CancelSync(WorkOrderModel CurrentWorkOrder)
        {
            // For work orders kept offline, document data is saved and reloaded through
            // OfflineDBDataManager before queued uploads are discarded.
            if (CurrentWorkOrder.Is_Available_Offline)
            {
                await new OfflineDBDataManager().SaveWODocumentsInDB(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, null, Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.WO_Ref);
                await new OfflineDBDataManager().getWoDocuments(CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentWorkOrder.Site_A_ID), Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.PWO_Id, CurrentWorkOrder.WO_Ref);
            }
            // Upload log details are removed before every queued row for the work order is
            // deleted.
            await SyncLogDetailsBase.DeleteLog(CurrentWorkOrder.PWO_Id, ePWOActions.DocumentUpload);
            var data = _DocumentUploadRepository.searchFor(ms => ms.wo_id == CurrentWorkOrder.PWO_Id);
            if (data.Count > 0)
            {
                await _DocumentUploadRepository.deleteAllDataAsync(data);
            }
        }
    }
}
