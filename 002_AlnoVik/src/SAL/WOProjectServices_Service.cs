/*
 * Reads the services and activities of a work order's project, and acknowledges activities,
 * through the API's envelope calls. Each network method builds a RestClient<T> aimed at API_URL
 * and a PostDataObject that carries the route, a methodType string and query-style params. It
 * sends them with the current user's token through ReadDataPostAsync, so
 * ServiceManager.CurrentUser must be set first. The _Static methods build fixed in-memory lists
 * and make no request. AckActivity is the only call here that sends methodType "POST" and the
 * login id.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class WOProjectServices_Service
    {
        public static async Task<List<ProjectServiceModel>> ReadWorkOrderProjectServices(int PWO_Id)
        {
            // A new client is made per call, typed to the list the server is expected to return.
            var ProjectServicesClient = new RestClient<List<ProjectServiceModel>>();
            ProjectServicesClient.URL = RestClientHelper.API_URL;

            // The int is formatted straight into the query, so PWO_Id 44600 gives "woId=44600".
            string @params = string.Format("woId={0}", PWO_Id);

            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/ReadAllWOServices",
                methodType = "Get",
                @params = @params
            };

            // The token is read at call time, so a token the user refreshes between calls is
            // picked up.
            var _Token = ServiceManager.CurrentUser.GetToken();
            return await ProjectServicesClient.ReadDataPostAsync(postData, _Token);
        }

        public static async Task<List<ActivityModel>> ReadWorkOrderProjectServiceActivities(int PWO_Id)
        {
            var ProjectServicesClient = new RestClient<List<ActivityModel>>();
            ProjectServicesClient.URL = RestClientHelper.API_URL;

            // Same woId key as the services call; only the route differs.
            string @params = string.Format("woId={0}", PWO_Id);

            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "WorkOrders/ReadAllWOActivities",
                methodType = "Get",
                @params = @params
            };

            var _Token = ServiceManager.CurrentUser.GetToken();
            return await ProjectServicesClient.ReadDataPostAsync(postData, _Token);
        }


        /// <summary>
        /// PWO_Id is ignored; the result is always the same two services, both with PWO_Id 1.
        /// </summary>
        public static List<ProjectServiceModel> ReadWorkOrderProjectServices_Static(int PWO_Id)
        {
            return new ProjectServiceModel[]
            {
                new ProjectServiceModel {
                PROJECT_SERVICES_ID = 1, PROJECT_SERVICES_REF= "REF_1", SERVICE_NAME = "Service 1", Site_Code = "Site 1", Site_Name = "Site 1", PWO_Id = 1
                },
                 new ProjectServiceModel {
                PROJECT_SERVICES_ID = 2, PROJECT_SERVICES_REF= "REF_2", SERVICE_NAME = "Service 1", Site_Code = "Site 2", Site_Name = "Site 2", PWO_Id = 1
                }
            }.ToList();
        }


        public static List<ActivityModel> ReadWorkOrderProjectServiceActivities_Static(int ProjectServiceId)
        {
            // The four activities are filtered by service id: 1 yields Activity 1 and 4, 2 yields
            // Activity 2 and 3, and any other id yields an empty list. Received_DATE is the
            // current time, formatted in the current culture at call time.
            return new ActivityModel[]
            {
                new ActivityModel { PROJECT_SERVICES_ID = 1, IS_ACK = 1,IS_CANCELLED = false, Received_DATE = DateTime.Now.ToString(), Activity_Name = "Activity 1" },
                new ActivityModel { PROJECT_SERVICES_ID = 2, IS_ACK = 1, IS_CANCELLED = false, Received_DATE = DateTime.Now.ToString(), Activity_Name = "Activity 2" },
                new ActivityModel { PROJECT_SERVICES_ID = 2, IS_ACK = 0, IS_CANCELLED = false, Received_DATE = DateTime.Now.ToString(), Activity_Name = "Activity 3" },
                new ActivityModel { PROJECT_SERVICES_ID = 1, IS_ACK = 0, IS_CANCELLED = false, Received_DATE = DateTime.Now.ToString(), Activity_Name = "Activity 4" }
            }.ToList().Where(ps => ps.PROJECT_SERVICES_ID == ProjectServiceId).ToList();
        }

        /// <summary>
        /// Returns whatever string the server sends back for the acknowledgement, deserialized by
        /// ReadDataPostAsync.
        /// </summary>
        public static async Task<string> AckActivity(int Subco_Project_Services_Slips_ID, int woId)
        {
            var ProjectServicesClient = new RestClient<string>();
            ProjectServicesClient.URL = RestClientHelper.API_URL;

            // For slip 7 on order 44600 this gives "id=7&woId=44600&loginId=" followed by the
            // current UserId.
            string @params = string.Format("id={0}&woId={1}&loginId={2}", Subco_Project_Services_Slips_ID, woId, ServiceManager.CurrentUser.UserId);

            PostDataObject postData = new PostDataObject
            {
                callBackMethod = "ServiceActivities/AcknowledgeServiceActivity",
                methodType = "POST",
                @params = @params
            };

            var _Token = ServiceManager.CurrentUser.GetToken();
            return await ProjectServicesClient.ReadDataPostAsync(postData, _Token);
        }
    }
}
