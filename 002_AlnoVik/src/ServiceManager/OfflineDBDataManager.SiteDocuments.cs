/*
 * Copies documents fetched from the document service into the local placeholder table, filed under
 * a given PWO_Id with scope "Site", and, when attachments are enabled, queues each downloadable
 * document version for offline fetch. Both methods follow the same path: fetch a list, upsert each
 * item by PWO_Id and SR_Document_Id, then for non-link items with a positive version id make sure
 * a download row exists and points at a freshly inserted attachment row. A download row is left
 * alone once it has a FilePath, so files already on the device are not queued again. The two
 * methods differ only in whether a site id is passed to the service.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {
        /// <summary>
        /// Saves the work order documents for the given mission, site and company under PWO_Id;
        /// WO_Ref is copied only onto new attachment rows. Service or database errors propagate to
        /// the caller.
        /// </summary>
        public async Task<int> getWoDocuments(int? masterMissionId = null, int? SiteId = null, int? CompanyId = null, int PWO_Id = 0, string WO_Ref = null)
        {
            var docsContext = new DocumentPlaceholderRepository();
            // The first and last service arguments are passed as null here, so only mission, site
            // and company narrow the request.
            List<DocumentPlaceholderModel> documentsList = await DocumentServiceManager.GetWoDocuments(null, masterMissionId, SiteId, CompanyId, null);
            foreach (var documentItem in documentsList)
            {
                // A stored record matches on the PWO_Id it is stored under and SR_Document_Id.
                if (!docsContext.searchFor(db => db.PWO_ID == PWO_Id && db.SR_Document_Id == documentItem.SR_Document_Id).Any())
                {
                    // Every stored document is tagged as site scope whatever filter fetched it,
                    // and is filed under the caller's PWO_Id rather than any value the service
                    // sent.
                    documentItem.Scope_Name = "Site";
                    documentItem.PWO_ID = PWO_Id;
                    await docsContext.insertDataAsync(documentItem);
                }
                else
                {
                    documentItem.Scope_Name = "Site";
                    documentItem.PWO_ID = PWO_Id;
                    DocumentPlaceholderModel doc = docsContext.searchFor(db => db.PWO_ID == documentItem.PWO_ID && db.SR_Document_Id == documentItem.SR_Document_Id).FirstOrDefault();
                    // Copying the stored row's Id makes the edit overwrite that row; the lookup
                    // repeats the test above, so doc is the record whose existence was just
                    // confirmed.
                    documentItem.Id = doc.Id;
                    await docsContext.editDataAsync(documentItem);
                }
                // Only versioned files are downloaded; links and items with a version id of 0 or
                // less are stored as records only.
                if (_WithAttachment)
                    if (documentItem.SR_Document_Version_ID > 0 && documentItem.Is_Link == false)
                    {
                        AttachmentOfflineTableRepository saveAttachmentOfflineTableREpository = new AttachmentOfflineTableRepository();
                        DocumentDwonloadTableRepository repositoryDocumentDwonloadTable = new DocumentDwonloadTableRepository();

                        DocumentDwonloadTable doucumentDWTable = new DocumentDwonloadTable();
                        // A download row is shared only by exact match on version, document id,
                        // version id and name, so a renamed or re-versioned document gets a row of
                        // its own.
                        doucumentDWTable = repositoryDocumentDwonloadTable.searchFor(st => st.version == documentItem.version && st.SR_Document_Id == documentItem.SR_Document_Id && st.SR_Document_Version_ID == documentItem.SR_Document_Version_ID && st.Document_Name == documentItem.Document_Name).FirstOrDefault();
                        // Rows with a FilePath already hold a downloaded file and are skipped;
                        // both other cases start by creating a new attachment row.
                        if (doucumentDWTable == null || doucumentDWTable.FilePath == null)
                        {
                            // The returned id is the key that ties the download row to this
                            // attachment row and, through it, to PWO_Id and WO_Ref.
                            int AttachmentOfflineID = saveAttachmentOfflineTableREpository.insertData(new SaveAttachmentOfflineTable()
                            {
                                PWO_ID = PWO_Id,
                                SR_Document_Version_ID = documentItem.SR_Document_Version_ID,
                                WO_Ref = WO_Ref


                            });
                            // Each run while the file is still missing adds another attachment
                            // row, and the download row ends up pointing at the latest one.
                            if (doucumentDWTable != null)
                            {
                                // A row still waiting for its file is linked to the new attachment
                                // row instead of being repeated.
                                doucumentDWTable.AttachmentOfflineID = AttachmentOfflineID;
                                await repositoryDocumentDwonloadTable.editDataAsync(doucumentDWTable);
                            }
                            else
                            {
                                // A first-seen version gets a download row with no FilePath, which
                                // marks it as pending for later runs.
                                repositoryDocumentDwonloadTable.insertData(new DocumentDwonloadTable()
                                {
                                    SR_Document_Id = documentItem.SR_Document_Id,
                                    SR_Document_Version_ID = documentItem.SR_Document_Version_ID,
                                    version = documentItem.version,
                                    FileSize = documentItem.FileSize,
                                    Document_Name = documentItem.Document_Name,
                                    AttachmentOfflineID = AttachmentOfflineID
                                });
                            }
                        }

                    }
            }

            // The result carries no count; callers get 1 on every completed run.
            return 1;
        }
        /// <summary>
        /// Same steps as getWoDocuments, but the service is asked without a site id, so the list is
        /// filtered by mission and company only; a null CompanyId is passed through as given.
        /// </summary>
        public async Task<int> getSiteDocuments(int? masterMissionId = null,int? CompanyId = null, int PWO_Id = 0, string WO_Ref = null)
        {
            List<DocumentPlaceholderModel> documentsList = await DocumentServiceManager.GetWoDocuments(null, masterMissionId, null, CompanyId, null);
            var docsContext = new DocumentPlaceholderRepository();
            foreach (var documentItem in documentsList)
            {
                // A stored record matches on the PWO_Id it is stored under and SR_Document_Id.
                if (!docsContext.searchFor(db => db.PWO_ID == PWO_Id && db.SR_Document_Id == documentItem.SR_Document_Id).Any())
                {
                    documentItem.Scope_Name = "Site";
                    documentItem.PWO_ID = PWO_Id;
                    await docsContext.insertDataAsync(documentItem);
                }
                else
                {
                    documentItem.Scope_Name = "Site";
                    documentItem.PWO_ID = PWO_Id;
                    DocumentPlaceholderModel doc = docsContext.searchFor(db => db.PWO_ID == documentItem.PWO_ID && db.SR_Document_Id == documentItem.SR_Document_Id).FirstOrDefault();
                    documentItem.Id = doc.Id;
                    await docsContext.editDataAsync(documentItem);
                }
                if (_WithAttachment)
                    if (documentItem.SR_Document_Version_ID > 0 && documentItem.Is_Link == false)
                    {
                        AttachmentOfflineTableRepository saveAttachmentOfflineTableREpository = new AttachmentOfflineTableRepository();
                        DocumentDwonloadTableRepository repositoryDocumentDwonloadTable = new DocumentDwonloadTableRepository();

                        DocumentDwonloadTable doucumentDWTable = new DocumentDwonloadTable();
                        doucumentDWTable = repositoryDocumentDwonloadTable.searchFor(st => st.version == documentItem.version && st.SR_Document_Id == documentItem.SR_Document_Id && st.SR_Document_Version_ID == documentItem.SR_Document_Version_ID && st.Document_Name == documentItem.Document_Name).FirstOrDefault();
                        if (doucumentDWTable == null || doucumentDWTable.FilePath == null)
                        {
                            int AttachmentOfflineID = saveAttachmentOfflineTableREpository.insertData(new SaveAttachmentOfflineTable()
                            {
                                PWO_ID = PWO_Id,
                                SR_Document_Version_ID = documentItem.SR_Document_Version_ID,
                                WO_Ref = WO_Ref


                            });
                            if (doucumentDWTable != null)
                            {
                                // A row still waiting for its file is linked to the new attachment
                                // row instead of being repeated.
                                doucumentDWTable.AttachmentOfflineID = AttachmentOfflineID;
                                await repositoryDocumentDwonloadTable.editDataAsync(doucumentDWTable);
                            }
                            else
                            {
                                repositoryDocumentDwonloadTable.insertData(new DocumentDwonloadTable()
                                {
                                    SR_Document_Id = documentItem.SR_Document_Id,
                                    SR_Document_Version_ID = documentItem.SR_Document_Version_ID,
                                    version = documentItem.version,
                                    FileSize = documentItem.FileSize,
                                    Document_Name = documentItem.Document_Name,
                                    AttachmentOfflineID = AttachmentOfflineID
                                });
                            }
                        }

                    }
            }

            return 1;
        }

    }
}
