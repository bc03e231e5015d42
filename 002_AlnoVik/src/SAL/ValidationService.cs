/*
 * Checks whether the API answers on its IsAlive route.
 */
using AlnoVik.Helpers.RestClient;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class ValidationService
    {
        public static async Task<bool> IsAPIAlive()
        {
            var _webData = new RestClient<bool>();
            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Validations/IsAlive/",
                methodType = "Get",
            };

            var ApplicationResources = "YOUR_APPLICATION_KEY";
            // Uses ReadIsServerValid instead of ReadDataPostAsync and sends no user token.
            return await _webData.ReadIsServerValid(data , ApplicationResources, true);
        }
    }
}
