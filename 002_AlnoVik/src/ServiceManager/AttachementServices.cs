using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;
using Atlas.Models;

namespace AlnoVik.ServiceManager
{
    /// <summary>
    /// The offline documents of a work order, and its document scopes with their counts.
    /// </summary>
    public static class AttachementServices
    {
        public static List<Attachement> GetWorkOrderDocuments(int PWO_Id)
        {
            return GetDocuments(PWO_Id, "Wo");
        }

        public static List<Attachement> GetWorkOrderSiteDocuments(int PWO_Id)
        {
            return GetDocuments(PWO_Id, "Site");
        }

        public static List<Attachement> GetWorkOrderProjectDocuments(int? masterMissionId, int? CompanyId, int? SiteId, int PWO_Id)
        {
            return GetDocuments(PWO_Id, "Project");
        }

        static List<Attachement> GetDocuments(int PWO_Id, string scope)
        {
            return new DocumentPlaceholderRepository().searchFor(db => db.PWO_ID == PWO_Id && db.Scope_Name == scope)
                .Select(d => new Attachement { PWO_Id = d.PWO_ID, DocumentMasterId = d.SR_Document_Id, DocumentTypeName = d.SR_Doc_Type_Name, Document_Name = d.Document_Name })
                .ToList();
        }

        /// <summary>
        /// The scopes in which the company's contact sees documents.
        /// </summary>
        public static Task<List<DocumentScopeQuery>> GetCounterPartDocumentScope(int? CompanyId, int? ComapnyContactId)
        {
            return Task.FromResult(new[] { "Wo", "Site", "Project" }
                .Select(scope => new DocumentScopeQuery { Scope = scope, ComapnyContactId = ComapnyContactId }).ToList());
        }

        /// <summary>
        /// The work order's document scopes with the server's document count of each.
        /// </summary>
        public static async Task<List<DocumentScopeQuery>> GetWorkOrderDocumentScope(int? PwoId, int? MastermissionId, int? SiteId, int? CompanyId, int? ComapnyContactId)
        {
            return new List<DocumentScopeQuery>
            {
                new DocumentScopeQuery { PWO_Id = PwoId ?? 0, Scope = "Wo", Count = await DocumentServiceManager.ReadWODocumentsCount(PwoId, MastermissionId, null, CompanyId, ComapnyContactId) },
                new DocumentScopeQuery { PWO_Id = PwoId ?? 0, Scope = "Site", Count = await DocumentServiceManager.ReadSiteDocumentsCount(null, MastermissionId, SiteId, CompanyId, ComapnyContactId) },
                new DocumentScopeQuery { PWO_Id = PwoId ?? 0, Scope = "Project", Count = await DocumentServiceManager.ReadProjectDocumentsCount(null, MastermissionId, null, CompanyId, ComapnyContactId) }
            };
        }
    }

    public static class PreviewManager
    {
        /// <summary>
        /// Where the document's file was downloaded to, or null.
        /// </summary>
        public static string GetAttachementCachedPath(Attachement attachement)
        {
            return new DocumentDwonloadTableRepository().searchFor(st => st.SR_Document_Id == attachement.DocumentMasterId && st.FilePath != null)
                .Select(st => st.FilePath).FirstOrDefault();
        }
    }

    public class ImageResizer
    {
        public static ImageResizer Instance { get; } = new ImageResizer();

        /// <summary>
        /// The file as base64. Without a maximum size and at full quality the image is kept as
        /// it is; null when there is no such file.
        /// </summary>
        public string ResizeImageToBase64(string path, int? maxSize, int quality)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return null;
            return Convert.ToBase64String(File.ReadAllBytes(path));
        }
    }
}
