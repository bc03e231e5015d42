/*
 * Copies the project-scope documents the server returns for a mission and company into the local
 * placeholder table under a given local PWO_Id. New documents are inserted, and ones already
 * stored under the same PWO_ID and SR_Document_Id are overwritten. When the shared _WithAttachment
 * flag is set, each versioned, non-link document also gets an attachment row and a download row.
 * The download row is reused when one already exists for that document. Documents are handled one
 * at a time, awaiting each write.
 */
using AlnoVik.DL;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {

        /// <summary>
        /// Only masterMissionId and CompanyId reach the server query, PWO_Id keys the local rows,
        /// and WO_Ref is used only on attachment rows.
        /// </summary>
        public async Task<int> saveDocumetDataIntoDB(int PWO_Id, string WO_Ref, int? masterMissionId, int? CompanyId)
        {
            DocumentPlaceholderRepository documentplaceholderRepo = new DocumentPlaceholderRepository();
            List<DocumentPlaceholderModel> CompanyDocuments = await DocumentServiceManager.GetWoDocuments(null, masterMissionId, null, CompanyId, null);
            foreach (var DocumentItem in CompanyDocuments)
            {
                // The lookup matches on the local PWO_Id that the rows are stored under, not on the
                // PWO_ID the server returned.
                if (!documentplaceholderRepo.searchFor(db => db.PWO_ID == PWO_Id && db.SR_Document_Id == DocumentItem.SR_Document_Id).Any())
                {
                    // Scope and PWO_ID are overwritten on the server model before saving, so
                    // stored rows always carry "Project" and the local id.
                    DocumentItem.Scope_Name = "Project";
                    DocumentItem.PWO_ID = PWO_Id;
                    await documentplaceholderRepo.insertDataAsync(DocumentItem);
                }
                else
                {
                    DocumentItem.Scope_Name = "Project";
                    DocumentItem.PWO_ID = PWO_Id;
                    // PWO_ID was set just above, so this lookup finds the same row the Any check
                    // found, and copying its Id makes the edit replace that row.
                    DocumentItem.Id = documentplaceholderRepo.searchFor(db => db.PWO_ID == DocumentItem.PWO_ID && db.SR_Document_Id == DocumentItem.SR_Document_Id).FirstOrDefault().Id;
                    await documentplaceholderRepo.editDataAsync(DocumentItem);
                }
                // get Document Attachemnt
                if (OfflineDBDataManager._WithAttachment)
                    if (DocumentItem.SR_Document_Version_ID > 0 && !DocumentItem.Is_Link)
                    {
                        // New repository instances are created for every qualifying document, and
                        // no state is kept between iterations.
                        var attachmentOfflineRepo = new AttachmentOfflineTableRepository();
                        var documetnDownloadRepo = new DocumentDwonloadTableRepository();
                        var DocumentDownloaded = new AlnoVik.DL.SQLite.Tables.DocumentDwonloadTable();
                        DocumentDownloaded = documetnDownloadRepo
                            .searchFor(st => st.SR_Document_Id == DocumentItem.SR_Document_Id
                            && st.SR_Document_Version_ID == DocumentItem.SR_Document_Version_ID
                            && st.Document_Name == DocumentItem.Document_Name).FirstOrDefault();
                        // A download counts as present only when id, version and name all match
                        // and a FilePath is recorded. For example, a stored version 6 with no
                        // match on version 7 makes this true, and the looser lookup below then
                        // finds the version 6 row by name and id.
                        if (DocumentDownloaded == null || DocumentDownloaded.FilePath == null)
                        {

                            DocumentDownloaded = documetnDownloadRepo
                            .searchFor(st => st.Document_Name == DocumentItem.Document_Name
                            && st.SR_Document_Id == DocumentItem.SR_Document_Id
                            )
                            .FirstOrDefault();
                            // The returned id is stored as AttachmentOfflineID on the download
                            // row, linking the queued attachment to it.
                            var InsertedId = attachmentOfflineRepo.insertData(new SaveAttachmentOfflineTable()
                            {
                                PWO_ID = PWO_Id,
                                SR_Document_Version_ID = DocumentItem.SR_Document_Version_ID,
                                WO_Ref = WO_Ref

                            });
                            // A row for this document still waiting for its file is pointed at this
                            // version and attachment row instead of being repeated.
                            if (DocumentDownloaded != null)
                            {
                                // The reused row is moved to the new version, version label and
                                // size, so it does not keep the old values.
                                DocumentDownloaded.SR_Document_Version_ID = DocumentItem.SR_Document_Version_ID;
                                DocumentDownloaded.version = DocumentItem.version;
                                DocumentDownloaded.FileSize = DocumentItem.FileSize;
                                DocumentDownloaded.AttachmentOfflineID = InsertedId;
                                await documetnDownloadRepo.editDataAsync(DocumentDownloaded);
                            }
                            else
                            {
                                documetnDownloadRepo.insertData(new DocumentDwonloadTable()
                                {
                                    SR_Document_Id = DocumentItem.SR_Document_Id,
                                    SR_Document_Version_ID = DocumentItem.SR_Document_Version_ID,
                                    version = DocumentItem.version,
                                    FileSize = DocumentItem.FileSize,
                                    Document_Name = DocumentItem.Document_Name,
                                    AttachmentOfflineID = InsertedId

                                });
                            }
                        }
                    }


            }
            // The method returns 1 whether the list was empty or full, and failures surface only
            // as exceptions.
            return 1;
        }
    }
}
