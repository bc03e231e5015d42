/*
 * Wraps the server's contingency endpoints for work orders: reading a work order's contingencies,
 * listing failure types, services and failing activities, and adding, submitting or deleting a
 * contingency. Every method follows one pattern: it creates a fresh RestClient typed to the
 * expected result and points it at RestClientHelper.API_URL. It then describes the call in a
 * PostDataObject with a route, a verb and either query-style params or a body object, and awaits
 * ReadDataPostAsync with the current user's token. No state is kept between calls, so the methods
 * can run in any order, but each one needs ServiceManager.CurrentUser to be set because the token
 * is read from it.
 */
namespace AlnoVik.SAL
{
    using AlnoVik.Helpers.RestClient;
    using AlnoVik.MvvM.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using GalaSoft.MvvmLight.Ioc;
    using static Configuration.AppConfiguration;

    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing except the current user and
    /// the API URL.
    /// </summary>
    public class ContingencyService
    {
        /// <summary>
        /// Reads the contingencies of one work order with a GET, sending the id as id=; for
        /// example, 42 gives id=42.
        /// </summary>
        public static async Task<WOContingenciesRoot> ReadWOContingency(int PWO_Id)
        {
            var service = new RestClient<WOContingenciesRoot>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/ReadWOContingencies/",
                methodType = "Get",
                @params = $"id={PWO_Id}"
            };
            
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// Submits an existing contingency for a work order. The params carry the work order first,
        /// then the contingency, then the signed-in user's id, for example
        /// woId=10&amp;contingencyId=3&amp;loginId=7, and the server's reply comes back as a plain
        /// string.
        /// </summary>
        public static async Task<string> SubmitContingency(int SR_WO_Contingency_Service_ID, int PWO_ID)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/SubmitWOContingency",
                methodType = "Post",
                @params = "woId=" + PWO_ID + "&contingencyId=" + SR_WO_Contingency_Service_ID + "&loginId=" +
                ServiceManager.CurrentUser.UserId
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// The params order here differs from SubmitContingency: the contingency id is sent as id
        /// and the work order as woId. Both arguments are plain ints, so the compiler cannot catch
        /// a swapped call.
        /// </summary>
        public static async Task<string> DeleteContingency(int SR_WO_Contingency_Service_ID, int PWO_ID)
        {
            var service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/DeleteContingency/",
                methodType = "Post",
                @params = "id=" + SR_WO_Contingency_Service_ID + "&woId=" + PWO_ID + "&loginId=" +
                ServiceManager.CurrentUser.UserId
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// Lists the failure types for a country, sending the country id as id.
        /// </summary>
        public static async Task<List<SRFailureTYPESNAME>> ReadFailure_TYPES(int Country_Id)
        {
            var service = new RestClient<List<SRFailureTYPESNAME>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/GetFailureTypes/",
                methodType = "Get",
                @params = $"id={Country_Id}"
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// Reads all the services of a work order through the WorkOrders route rather than the
        /// Contingencies one, with the id sent as woId.
        /// </summary>
        public static async Task<List<FailerProjectServices>> ReadContingencyFailerProjectServices(int PWO_Id)
        {
            var service = new RestClient<List<FailerProjectServices>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/WorkOrders/ReadAllWOServices/",
                methodType = "Get",
                @params = $"woId={PWO_Id}"
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        public static async Task<List<GetAllService>> ReadAllServices(int Country_Id)
        {
            var service = new RestClient<List<GetAllService>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/GetAllServices/",
                methodType = "Get",
                @params = $"id={Country_Id}"
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// Takes the project service id as a string and inserts it into params exactly as given,
        /// with no conversion.
        /// </summary>
        public static async Task<List<ActivityServices>> GetFailingActivityService(string ProjectServicesId)
        {
            var service = new RestClient<List<ActivityServices>>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/GetFailingActivityService/",
                methodType = "Get",
                @params = $"id={ProjectServicesId}"
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
        /// <summary>
        /// Reads the single current service record for a project service id.
        /// </summary>
        public static async Task<ServicesRef> GetServicesName(string ProjectServicesId)
        {
            var service = new RestClient<ServicesRef>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;

            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "/Contingencies/GetCurrentService/",
                methodType = "Get",
                @params = $"id={ProjectServicesId}"
            };
            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }

        /// <summary>
        /// All values arrive as strings. The id fields and QTY are converted with Convert.ToInt32
        /// before sending, so a non-numeric value such as "abc" throws FormatException before any
        /// request is made, while a null string becomes 0. Failure_Type, the date and the comments
        /// stay strings.
        /// </summary>
        public static async Task<string> AddWOContingency(string CREATOR_EMAIL, string Project_Service_ID,
           string Project_Service_Slip_ID,
           string Failure_Date, string Requested_additional_service, string QTY, string Subco_comment, string Failure_Type, string PWO_ID)
        {
            // Anonymous object sent as the request body. CREATOR_EMAIL is placed in the status
            // property, and loginId comes from the current user rather than from a parameter.
            var contingencyService = new
            {
                status = CREATOR_EMAIL,
                pwoId = Convert.ToInt32(PWO_ID),
                sRFailureTypesId = Failure_Type,
                iProjectServicesId = Convert.ToInt32(Project_Service_ID),
                slipProjectServicesId = Convert.ToInt32(Project_Service_Slip_ID),
                additionalService = Requested_additional_service,
                qty = Convert.ToInt32(QTY),
                subcoComment = Subco_comment,
                failureDate = Failure_Date,
                loginId = ServiceManager.CurrentUser.UserId
            };

            RestClient<string> service = new RestClient<string>();
            service.URL = Helpers.RestClient.RestClientHelper.API_URL;
            // Here the data travels in @object and params is left empty, unlike the other calls in
            // this class, which pass everything in params.
            PostDataObject postBody = new PostDataObject()
            {
                @object = contingencyService,
                callBackMethod = "Contingencies/AddContingencyService/",
                methodType = "POST",
                @params = ""
            };

            return await service.ReadDataPostAsync(postBody, ServiceManager.CurrentUser.GetToken());
        }
    }
}
