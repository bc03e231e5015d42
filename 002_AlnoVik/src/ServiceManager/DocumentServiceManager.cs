/*
 * A static pass-through from callers to DocumentService for work-order documents. It lists them
 * online or through the local variant, counts them, pages version info, and uploads, downloads,
 * acknowledges and submits them. It also reads and adds miscellaneous entries. Every method awaits
 * one DocumentService call with its arguments unchanged, so results, nulls and failures are those
 * of the service, and the class keeps no state. The DocumentInfo alias makes that name mean the
 * model type in every use below.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using AlnoVik.MvvM.Views;
using System.Collections.Generic;
using System.Threading.Tasks;
using DocumentInfo = AlnoVik.MvvM.Models.DocumentInfo;

namespace AlnoVik.ServiceManager
{
    public class DocumentServiceManager
    {
        /// <summary>
        /// All five filters are nullable, so a caller can leave out any scope it does not filter
        /// on. The nulls are passed on as they are.
        /// </summary>
        public static async Task<List<DocumentPlaceholderModel>> GetWoDocuments(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            return await DocumentService.GetWoDocuments(pwoId, masterMissionId, siteId, companyId, companyContactId);
        }

        public static async Task<string> ReadWODocumentsCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            return await DocumentService.ReadWODocumentsCount(pwoId, masterMissionId, siteId, companyId, companyContactId);
        }
        public static async Task<string> ReadSiteDocumentsCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            return await DocumentService.ReadWODocumentsCount(pwoId, masterMissionId, siteId, companyId, companyContactId);
        }
        public static async Task<string> ReadProjectDocumentsCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            return await DocumentService.ReadWODocumentsCount(pwoId, masterMissionId, siteId, companyId, companyContactId);
        }
        /// <summary>
        /// A non-nullable counterpart of GetWoDocuments. It calls
        /// DocumentService.GetWoDocumentsLocal with only the work order id and the company id.
        /// </summary>
        public static async Task<List<DocumentPlaceholderModel>> GetWoDocumentsLocal(int pwoId,int ComapnyId)
        {
            return await DocumentService.GetWoDocumentsLocal(pwoId, ComapnyId);
        }

        /// <summary>
        /// startRowIndex and maximumRows are not checked here, so any value, including zero or a
        /// negative one, reaches the service as given.
        /// </summary>
        public static async Task<List<DocumentInfo>> GetDocumentInfo(int documentId,int GroupId, int startRowIndex, int maximumRows)
        {
            return await DocumentService.GetDocumentInfo(documentId, GroupId, startRowIndex, maximumRows);
        }

        /// <summary>
        /// Same paging shape as GetDocumentInfo, but keyed by a work order id instead of a document
        /// id.
        /// </summary>
        public static async Task<List<DocumentInfo>> GetWODocumentInfo(int PWO_ID, int GroupId, int startRowIndex, int maximumRows)
        {
            return await DocumentService.GetWODocumentInfo(PWO_ID, GroupId, startRowIndex, maximumRows);
        }

        public static async Task<List<MiscellaneousGet>> GetMiscellaneous(int CountryId)
        {
            return await DocumentService.GetMiscellaneous(CountryId);
        }
        public static async Task<string> AddMiscellaneous(MiscellaneousAdd MiscellaneousToAdd)
        {
            return await DocumentService.AddMiscellaneous(MiscellaneousToAdd);
        }
        /// <summary>
        /// Accepts any object and does not check its shape; it goes to
        /// DocumentService.UploadDocument as is.
        /// </summary>
        public static async Task<string> UploadDocument(object obj)
        {
            return await DocumentService.UploadDocument(obj);
        }

        /// <summary>
        /// Keyed by a document version id rather than a document id, so callers pass the exact
        /// version they want.
        /// </summary>
        public static async Task<DownloadDocumentObj> DownloadDocument(int SR_Document_Version_ID )
        {
            return await DocumentService.DownloadDocument(SR_Document_Version_ID);
        }

        /// <summary>
        /// The four ids come in the order login, document subco, company, work order, and the
        /// service call keeps that order. Swapping two of these ints compiles but sends the wrong
        /// ids.
        /// </summary>
        public static async Task<string> AcknowledgeDocument(int loginId, int docSubcoId, int companyId, int pWoId)
        {
            return await DocumentService.AcknowledgeDocument(loginId, docSubcoId, companyId, pWoId);
        }

        public static async Task<string> SubmitDocument(int documentVersionId, int Pwo)
        {
            return await DocumentService.SubmitDocument(documentVersionId, Pwo);
        }

    }
}
