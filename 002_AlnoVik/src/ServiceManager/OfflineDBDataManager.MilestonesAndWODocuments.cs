/*
 * Copies a work order's milestones and documents into local SQLite tables so they can be used
 * offline. Milestones are replaced row by row, matched on their milestone id and stamped with the
 * given work-order id. Documents are fetched through DocumentServiceManager and then inserted or
 * updated, matched on work order and document id. When the shared _WithAttachment flag is set,
 * each qualifying file also gets an attachment row and a download row. Both methods return 1 when
 * they finish.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
   public partial class OfflineDBDataManager
    {
       /// <summary>
       /// PWO_Id defaults to 0, so a caller that omits it stores the milestones under work order 0.
       /// </summary>
       public async Task<int> saveMilstoneToDB(List<MilestoneModel> WOMilestones , int PWO_Id = 0)
       {
           MilestoneRepository milestoneRepository = new MilestoneRepository();
           foreach (MilestoneModel milestone in WOMilestones)
           {
               // Deleting any local copy before the insert leaves at most one row per
               // Subco_SR_WO_Milestone_Id, however often the save repeats.
               var localMilestone = milestoneRepository.searchFor(db => db.Subco_SR_WO_Milestone_Id == milestone.Subco_SR_WO_Milestone_Id).FirstOrDefault();
               if (localMilestone != null)
               {
                   await milestoneRepository.deleteDataAsync(localMilestone);
               }

               // This changes the caller's model objects as well as the stored rows.
               milestone.PWO_Id = PWO_Id;

               await milestoneRepository.insertDataAsync(milestone);
           }
           return 1;
       }

       public async Task<int> SaveWODocumentsInDB(int PWO_Id , int? masterMissionId, int? SiteId, int? CompanyId , string WO_Ref)
       {
           List<DocumentPlaceholderModel> Documents = await DocumentServiceManager.GetWoDocuments(PWO_Id, masterMissionId, SiteId, CompanyId, null);
           DocumentPlaceholderRepository documentPlaceholderRepository = new DocumentPlaceholderRepository();
           foreach (DocumentPlaceholderModel DocumentItem in Documents)
           {
               // Both new and updated documents are reset to not saved offline.
               DocumentItem.SavedOffline = false;

               // A row counts as existing only when both PWO_ID and SR_Document_Id match.
               if (!documentPlaceholderRepository.searchFor(db => db.PWO_ID == DocumentItem.PWO_ID && db.SR_Document_Id == DocumentItem.SR_Document_Id).Any())
               {
                   DocumentItem.Scope_Name = "Wo";
                   await documentPlaceholderRepository.insertDataAsync(DocumentItem);
               }
               else
               {
                   DocumentItem.Scope_Name = "Wo";
                   var existingDocument = documentPlaceholderRepository.searchFor(db => db.PWO_ID == DocumentItem.PWO_ID && db.SR_Document_Id == DocumentItem.SR_Document_Id).FirstOrDefault();

                   // Copying the local row Id makes editDataAsync update that row instead of
                   // adding a duplicate.
                   DocumentItem.Id = existingDocument.Id;
                   await documentPlaceholderRepository.editDataAsync(DocumentItem);
               }
               // Links and documents whose version id is 0 or less get no download entry.
               if (_WithAttachment && DocumentItem.SR_Document_Version_ID >0 && !DocumentItem.Is_Link)
               {
                   AttachmentOfflineTableRepository attachmentOfflineTableRepository = new AttachmentOfflineTableRepository();

                   DocumentDwonloadTableRepository documentDwonloadTableRepository = new DocumentDwonloadTableRepository();
                   DocumentDwonloadTable documentDwonload = new DocumentDwonloadTable();
                   documentDwonload = documentDwonloadTableRepository.searchFor(st => st.version == DocumentItem.version && st.SR_Document_Id == DocumentItem.SR_Document_Id && st.SR_Document_Version_ID == DocumentItem.SR_Document_Version_ID && st.Document_Name == DocumentItem.Document_Name).FirstOrDefault();
                   // A download is queued when no row matches on version, ids and name, or when
                   // the matching row has no FilePath yet.
                   if (documentDwonload == null || documentDwonload.FilePath == null)
                   {
                       documentDwonload = documentDwonloadTableRepository.searchFor(st =>  st.Document_Name == DocumentItem.Document_Name && st.SR_Document_Id == DocumentItem.SR_Document_Id).FirstOrDefault();

                       // insertData returns the new attachment row's id, which the download row
                       // below stores in AttachmentOfflineID.
                       int AttachmentOfflineID = attachmentOfflineTableRepository.insertData(new SaveAttachmentOfflineTable { PWO_ID = PWO_Id, SR_Document_Version_ID = DocumentItem.SR_Document_Version_ID, WO_Ref = WO_Ref });

                       documentDwonloadTableRepository.insertData(new DocumentDwonloadTable { SR_Document_Id = DocumentItem.SR_Document_Id, SR_Document_Version_ID = DocumentItem.SR_Document_Version_ID, version = DocumentItem.version, FileSize=DocumentItem.FileSize, Document_Name = DocumentItem.Document_Name, AttachmentOfflineID = AttachmentOfflineID });

                   }
               }
           }
           // Returns 1 even when the service returned no documents.
           return 1;
       }
    }
}
