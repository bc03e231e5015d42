/*
 * Gives client-side access to the server's document endpoints for work orders: listing documents
 * and their count, paging through document info, miscellaneous documents, upload, download,
 * acknowledgement and submission. Each server call builds a new RestClient aimed at
 * RestClientHelper.API_URL and packs the route, verb and parameters into a PostDataObject. It then
 * awaits ReadDataPostAsync with the current user's token and returns that result unchanged.
 * GetWoDocumentsLocal contacts no server and builds a fixed list in memory. Parameters are joined
 * by plain string concatenation, and several calls also read the signed-in user's id, so
 * ServiceManager.CurrentUser must be set before calling.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using DocumentInfo = AlnoVik.MvvM.Models.DocumentInfo;

namespace AlnoVik.SAL
{
    /// <summary>
    /// Static methods only; calls share nothing beyond the current user and the API URL.
    /// </summary>
    public class DocumentService
    {
        /// <summary>
        /// Lists documents for a work order or, when no work order is given, for the other scope
        /// ids. A zero is turned into null before concatenation, and a null nullable prints as an
        /// empty string, so both null and 0 end up sent empty, as in woId=&amp;.
        /// </summary>
        public static async Task<List<DocumentPlaceholderModel>> GetWoDocuments(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            var service = new RestClient<List<DocumentPlaceholderModel>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            string parametters = "";
            // No work order (null or 0) selects showAll=0; a real work order id selects showAll=1.
            if (pwoId == null || pwoId == 0)
            {
                parametters = "woId=" + (pwoId == 0 ? null : pwoId.ToString()) + "&masterMissionId=" + (masterMissionId == 0 ? null : masterMissionId.ToString()) + "&siteId=" + (siteId == 0 ? null : siteId.ToString()) + "&companyId=" + (companyId == 0 ? null : companyId.ToString()) + "&companyContactId=" + (companyContactId == 0 ? null : companyContactId.ToString()) + "&showAll=0";
            }
            else
            {
                // When a work order is present the site filter is dropped: siteId is forced to 0,
                // so it is sent empty. For example, pwoId=12 and siteId=5 with the other ids null
                // gives woId=12&masterMissionId=&siteId=&companyId=&companyContactId=&showAll=1.
                siteId = 0;
                parametters = "woId=" + (pwoId == 0 ? null : pwoId.ToString()) + "&masterMissionId=" + (masterMissionId == 0 ? null : masterMissionId.ToString()) + "&siteId=" + (siteId == 0 ? null : siteId.ToString()) + "&companyId=" + (companyId == 0 ? null : companyId.ToString()) + "&companyContactId=" + (companyContactId == 0 ? null : companyContactId.ToString()) + "&showAll=1";
            }

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/ReadWODocuments/",
                methodType = "Get",
                @params = parametters
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Uses the same filters and showAll rule as GetWoDocuments, but concatenates the values
        /// directly. A null still becomes empty, but 0 is sent as 0, and siteId is kept when a work
        /// order is given. For example, pwoId=0 and siteId=5 gives
        /// woId=0&amp;...&amp;siteId=5&amp;...&amp;showAll=0. The count comes back as a string.
        /// </summary>
        public static async Task<string> ReadWODocumentsCount(int? pwoId, int? masterMissionId, int? siteId, int? companyId, int? companyContactId)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            string parametters = "";
            if (pwoId == null || pwoId == 0)
            {
                parametters = "woId=" + pwoId + "&masterMissionId=" + masterMissionId + "&siteId=" + siteId + "&companyId=" + companyId + "&companyContactId=" + companyContactId + "&showAll=0";
            }
            else
            {
                parametters = "woId=" + pwoId + "&masterMissionId=" + masterMissionId + "&siteId=" + siteId + "&companyId=" + companyId + "&companyContactId=" + companyContactId + "&showAll=1";
            }

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/ReadWODocumentsCount/",
                methodType = "Get",
                @params = parametters
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }


        /// <summary>
        /// Returns five DocumentPlaceholderModel entries built in memory without any server call.
        /// They share the same reference, category and type, and differ only in version: 1, 5, 4, 0
        /// and 0.
        /// </summary>
        public static async Task<List<DocumentPlaceholderModel>> GetWoDocumentsLocal(int pwoId, int ComapnyId)
        {
            // Task.Run builds the list on the thread pool, and the awaited task yields it.
            return await Task.Run(() =>
            {
                return new List<DocumentPlaceholderModel> {
                  new DocumentPlaceholderModel{
                  SR_Document_Ref = "GER-5002523-052016#4870",
                          SR_Doc_Category_Name = "Other",
                          SR_Doc_Type_Name="mecilnus",
                          version=1
                   },
                   new DocumentPlaceholderModel{
                  SR_Document_Ref = "GER-5002523-052016#4870",
                          SR_Doc_Category_Name = "Other",
                          SR_Doc_Type_Name="mecilnus",
                          version=5
                   },
                   new DocumentPlaceholderModel{
                  SR_Document_Ref = "GER-5002523-052016#4870",
                          SR_Doc_Category_Name = "Other",
                          SR_Doc_Type_Name="mecilnus",
                          version=4
                   },
                   new DocumentPlaceholderModel{
                  SR_Document_Ref = "GER-5002523-052016#4870",
                          SR_Doc_Category_Name = "Other",
                          SR_Doc_Type_Name="mecilnus",
                          version=0
                   },
                   new DocumentPlaceholderModel{
                  SR_Document_Ref = "GER-5002523-052016#4870",
                          SR_Doc_Category_Name = "Other",
                          SR_Doc_Type_Name="mecilnus",
                          version=0
                   }
                };

            });

        }
        /// <summary>
        /// Reads info for one document, passing the group id and the startRowIndex and maximumRows
        /// paging values unchanged into the params.
        /// </summary>
        public static async Task<List<DocumentInfo>> GetDocumentInfo(int documentId, int GroupId, int startRowIndex, int maximumRows)
        {
            var service = new RestClient<List<DocumentInfo>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/GetDocumentInfo/",
                methodType = "Get",
                @params = "documentId=" + documentId + "&groupId=" + GroupId + "&startRowIndex=" + startRowIndex + "&maximumRows=" + maximumRows
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// Uses the same group and paging parameters as GetDocumentInfo, but keys the request by
        /// work order, sent as pwoId, instead of by document id.
        /// </summary>
        public static async Task<List<DocumentInfo>> GetWODocumentInfo(int PWO_ID, int GroupId, int startRowIndex, int maximumRows)
        {
            var service = new RestClient<List<DocumentInfo>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/GetWODocumentInfo/",
                methodType = "Get",
                @params = "pwoId=" + PWO_ID + "&groupId=" + GroupId + "&startRowIndex=" + startRowIndex + "&maximumRows=" + maximumRows
            };

            // Any failure from the request is rethrown as is, so callers see the original
            // exception and stack trace.
            try
            {
                return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Lists the miscellaneous documents for a country, sent as countryId.
        /// </summary>
        public static async Task<List<MiscellaneousGet>> GetMiscellaneous(int CountryId)
        {
            var service = new RestClient<List<MiscellaneousGet>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/GetMiscellaneous/",
                methodType = "Get",
                @params = "countryId=" + CountryId
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Sends every field of the miscellaneous document as params of a POST, built by
        /// GetMiscellaneousParams. A null MiscellaneousToAdd throws NullReferenceException while
        /// the params are built, before any request is sent.
        /// </summary>
        public static async Task<string> AddMiscellaneous(MiscellaneousAdd MiscellaneousToAdd)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/AddWoDocumentMiscellaneous/",
                methodType = "Post",
                @params = GetMiscellaneousParams(MiscellaneousToAdd) ?? ""
            };
            try
            {
                return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static async Task<string> UploadDocument(Object obj)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/UploadDocument/",
                methodType = "Post",
                @params = "",
                @object = obj
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Downloads one document version by its id, returning the reply as a DownloadDocumentObj.
        /// </summary>
        public static async Task<DownloadDocumentObj> DownloadDocument(int SR_Document_Version_ID)
        {
            var service = new RestClient<DownloadDocumentObj>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/DownloadDocument/",
                methodType = "Get",
                @params = "id=" + SR_Document_Version_ID
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Unlike SubmitDocument, the login id here is a parameter supplied by the caller and is
        /// not read from the current user.
        /// </summary>
        public static async Task<string> AcknowledgeDocument(int loginId, int docSubcoId, int companyId, int pWoId)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/UpdateAcknowledgeDocument",
                methodType = "POST",
                @params = "loginId=" + loginId + "&docSubcoId=" + docSubcoId + "&companyId=" + companyId + " &pWoId=" + pWoId
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Submits a document version for a work order, taking the login id from
        /// ServiceManager.CurrentUser.
        /// </summary>
        public static async Task<string> SubmitDocument(int documentVersionId, int Pwo)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Documents/SubmitDocument",
                methodType = "POST",
                @params = "documentVersionId=" + documentVersionId + "&loginId=" + ServiceManager.CurrentUser.UserId + "&pWoId=" + Pwo
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }



        /// <summary>
        /// The name is URL-escaped, so '&amp;', '=' or '#' in it stay part of the name. The date uses
        /// a fixed month-first 24-hour format with the invariant culture, for example
        /// 03/14/2024 09:05:00.
        /// </summary>
        private static string GetMiscellaneousParams(MiscellaneousAdd miscellaneousToAdd)
        {
            // Apart from the name and the date, each value is appended in its default string form.
            // The trailing loginId comes from the current user, not from the passed object.
            return "pWoId=" + miscellaneousToAdd.pWoId + "&sRDocName=" + Uri.EscapeDataString(miscellaneousToAdd.sRDocName) + "&sRDocScopeId="
                + miscellaneousToAdd.sRDocScopeId + "&sRDocCategoryId=" + miscellaneousToAdd.sRDocCategoryId + "&Owner=" + miscellaneousToAdd.Owner
                + "&languageId=" + miscellaneousToAdd.languageId + "&lastUpdateId=" + miscellaneousToAdd.lastUpdateId
                + "&lastUpdateDate=" + miscellaneousToAdd.lastUpdateDate.ToString("MM/dd/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)
                + "&creatorId=" + miscellaneousToAdd.creatorId + "&groupId=" + miscellaneousToAdd.groupId + "&companyId=" + miscellaneousToAdd.companyId
                + "&accessGroup=" + miscellaneousToAdd.accessGroup + "&isMiscellaneous=" + miscellaneousToAdd.isMiscellaneous + "&loginId=" + ServiceManager.CurrentUser.UserId;
        }
    }
}
