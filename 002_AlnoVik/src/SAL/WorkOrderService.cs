/*
 * Reads and updates work orders with one pattern: a RestClient<T> aimed at API_URL and a
 * PostDataObject that names the server route, a methodType string and a query-like params value,
 * sent with the current user's token. Most parameters come from ServiceManager.CurrentUser
 * (UserId, CompanyId, CountryId), so a user must be signed in before these run. The _Static
 * methods return fixed in-memory objects through Task.Run and do not touch the network. The
 * accept/reject and submit calls send methodType "POST"; the reads send "Get".
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class WorkOrderService
    {
        #region Dynamic

        public static async Task<WorkOrderModel> ReadWOInfo(int PWO_Id)
        {
             // The UI culture goes to the server, so order 44600 under "fr-FR" gives
             // "id=44600&CultureName=fr-FR"; the invariant culture has an empty name and gives
             // "CultureName=".
             string culture = System.Globalization.CultureInfo.CurrentUICulture.Name;

            var WOClient = new RestClient<WorkOrderModel>();
            WOClient.URL = RestClientHelper.API_URL;

            PostDataObject postData = new PostDataObject
            {
                callBackMethod = $"/workorders/ReadWOInfo/",
                methodType = "Get",
                @params = "id=" + PWO_Id.ToString() +"&CultureName="+ culture
            };
            
          // The token is fetched inline at send time, the same as in the other calls.
          return await WOClient.ReadDataPostAsync(postData, ServiceManager.CurrentUser.GetToken());
        }

        #endregion

        #region Static
        public static async Task<WorkOrderModel> ReadWOInfo_Static(int PWO_Id)
        {
           // PWO_Id is ignored; each call builds one fixed model on the thread pool.
           return await Task.Run(() => new WorkOrderModel { WO_Ref = "WO_Ref 1", Contact_email = "test", Customer_Name= "test", Project_Name = "project 1" });
        }
        #endregion
        #region Dynamic
        public static async Task<List<WorkOrderModel>> ReadAllWorkOrders(string action = "")
        {
            var WorkOrdersClient = new RestClient<List<WorkOrderModel>>();
            

            WorkOrdersClient.URL = RestClientHelper.API_URL;

            // The default empty action becomes "action=" in the query. Culture is fixed to "en-US"
            // here, unlike ReadWOInfo, which sends the UI culture.
            string @params = string.Format("countryId={0}&loginId={1}&companyId={2}&action={3}&culture={4}", ServiceManager.CurrentUser.CountryId, ServiceManager.CurrentUser.UserId, ServiceManager.CurrentUser.CompanyId, action,"en-US");

            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/GetAllAssignedWorkOrders",
                methodType = "Get",
                @params = @params
            };

            var _Token = ServiceManager.CurrentUser.GetToken();
            return await WorkOrdersClient.ReadDataPostAsync(postData, _Token);
        }
        public static async Task<WOAllData> ReadAllWorkOrderInfo(int? PWO_Id, int? masterMissionId, int? siteId, int? groupId, int? showAll)
        {
            var WorkOrdersClient = new RestClient<WOAllData>();
            WorkOrdersClient.URL = RestClientHelper.API_URL;

            // A null nullable int formats as empty, so siteId null gives "siteId=&".
            // companyContactId and startRowIndex are fixed at 0 and maximumRows at 20, so the
            // request asks for rows starting at index 0, 20 at most.
            string @params = string.Format("woId={0}&masterMissionId={1}&siteId={2}&companyId={3}&groupId={4}&countryId={5}&companyContactId={6}&showAll={7}&startRowIndex={8}&maximumRows={9}", PWO_Id, masterMissionId, siteId, ServiceManager.CurrentUser.CompanyId, groupId, ServiceManager.CurrentUser.CountryId, 0, showAll, 0, 20);
            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/ReadAllWorkOrderInfo",
                methodType = "Get",
                @params = @params
            };

            var _Token = ServiceManager.CurrentUser.GetToken();
            return await WorkOrdersClient.ReadDataPostAsync(postData, _Token);
        }
        #endregion

        #region Static

        public static async Task<List<WorkOrderModel>> ReadAllWorkOrders_Static(int Country_Id, int Company_Id, int Login_Id, string action = "")
        {
            // All four parameters are ignored; the same six orders are always returned, and their
            // ids run from 44600 to 44605.
            return await Task.Run(() => new List<WorkOrderModel>
            {
            new WorkOrderModel {
                PWO_Id = 44600,
                WO_Ref = "GER-5002523-052016#4870",
                Customer_Name = "Sample Customer A",
                PWO_Status = "OnGoing",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            },
            new WorkOrderModel {
                PWO_Id = 44601,
                WO_Ref = "GER-5002523-052016#4871",
                Customer_Name = "Sample Customer B",
                PWO_Status = "On Going",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            },
            new WorkOrderModel {
                PWO_Id = 44602,
                WO_Ref = "BGL-5131504-042016#0318",
                Customer_Name = "Sample Customer C",
                PWO_Status = "On Going",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            },
             new WorkOrderModel {
                PWO_Id = 44603,
                WO_Ref = "BGL-5131504-042016#0284",
                Customer_Name = "Sample Customer D",
                PWO_Status = "On Going",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            },
            new WorkOrderModel {
                PWO_Id = 44604,
                   WO_Ref = "BGL-5131504-042016#0285",
                Customer_Name = "Sample Customer D",
                PWO_Status = "Sent To Subco",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            },
            new WorkOrderModel {
                 PWO_Id = 44605,
                WO_Ref = "BGL-5131504-042016#0283",
                Customer_Name = "Sample Customer D",
                PWO_Status = "Sent To Subco",
                Site_A_ID = "112364",
                Site_B_ID = "112365"
            }
            });

        }
        #endregion


        public static async Task<List<WOItemModel>> ReadWorkOrderItems(int PWO_Id)
        {
           var WOClient = new RestClient<List<WOItemModel>>();
            WOClient.URL = RestClientHelper.API_URL;
            // Asks for items from row 0 with maximumRows 100.
            string @params = string.Format("woId={0}&startRowIndex={1}&maximumRows={2}", PWO_Id, 0, 100);
            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/ReadAllWorkOrderItems",
                methodType = "Get",
                @params = @params
            };

            var _Token = ServiceManager.CurrentUser.GetToken();
            return await WOClient.ReadDataPostAsync(postData, _Token);
        }

        public static async Task<List<WOItemModel>> ReadWorkOrderItems_Static(int PWO_Id)
        {
           // PWO_Id is ignored; three fixed items come back, with quantities 2, 3 and 4.
           return await Task.Run(()=> new List<WOItemModel> { new WOItemModel { Sup_PN = "4600004644-00420", Sup_CN = "Field Force", QTY = 2 },
           new WOItemModel { Sup_PN = "4600004644-00421", Sup_CN = "Field Force 2", QTY = 3 },
           new WOItemModel { Sup_PN = "4600004644-00422", Sup_CN = "Field Force 3", QTY = 4 }
            });
        }

        /// <summary>
        /// The comment is URL-escaped, so an '&amp;' or '=' in it stays part of the comment. The
        /// default empty comment is sent as "comment=".
        /// </summary>
        public static async Task<string> AcceptRejectWorkOrder(int PWO_Id, string action, string comment="")
        {
            var WOClient = new RestClient<string>();
            WOClient.URL = RestClientHelper.API_URL;
            // Only the comment is escaped; woId and loginId are numbers, and action is inserted as
            // given. A null comment makes Uri.EscapeDataString throw before any request is sent.
            var postData = new PostDataObject
           {
                callBackMethod = "Workorders/AcceptRejectWorkOrder",
               methodType = "POST",
                @params = string.Format("woId={0}&action={1}&comment={2}&loginId={3}", PWO_Id, action, Uri.EscapeDataString(comment), ServiceManager.CurrentUser.UserId),
            };

            return await WOClient.ReadDataPostAsync(postData, ServiceManager.CurrentUser.GetToken());
        }

        public static async Task<SubmitWorkOrderModel> SubmitWorkOrder(int PWO_Id)
        {
            var SubmitWorkOrderClient = new RestClient<SubmitWorkOrderModel>();
            SubmitWorkOrderClient.URL = RestClientHelper.API_URL;
            // Submission sends only the order id and the current login id, and the server's reply
            // is deserialized into SubmitWorkOrderModel.
            var postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/SubmitWorkOrder",
                methodType = "POST",
                @params = string.Format("woId={0}&loginId={1}", PWO_Id, ServiceManager.CurrentUser.UserId),
            };

            return await SubmitWorkOrderClient.ReadDataPostAsync(postData, ServiceManager.CurrentUser.GetToken());
        }

        

    }
}
