/*
 * Asks the server two yes/no validation questions about a work order and turns each string reply
 * into a bool.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.ServiceManager;
using System;

using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class SubcoService
    {
        /// <summary>
        /// bool.TryParse accepts only "true" or "false", in any letter case. Any other reply,
        /// including null, leaves _result false, so an unreadable answer counts as no.
        /// </summary>
        public static async Task<bool> CanTechDoAction(int PWO_Id)
        {
            var _webData = new RestClient<string>();
            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Validations/CanTechDoAction",
                methodType = "Get",
                @params = string.Format("id={0}", PWO_Id)
            };

            var result = await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());

            bool _result = false;
            bool.TryParse(result, out _result);
            return _result;
        }

        /// <summary>
        /// Follows the same pattern, passing the work order as woId and the current user as
        /// loginId.
        /// </summary>
        public static async Task<bool> IsTechAssignedToWorkOrder(int PWO_Id)
        {
            var _webData = new RestClient<string>();
            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Validations/IsTechAssignedToWorkOrder",
                methodType = "Get",
                @params = string.Format("woId={0}&loginId={1}", PWO_Id, CurrentUser.UserId)
            };

            var result = await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());

            bool _result = false;
            bool.TryParse(result, out _result);
            return _result;
        }
    }
}
