/*
 * Asks the API for a country's culture with a GET to Country/GetCountryCulture/. The id is sent as
 * a countryId query parameter with the current user's token, and the reply comes back as a string.
 */
using AlnoVik.Helpers.RestClient;
using System;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class CountryService
    {
        public static async Task<string> GetCountryCulture(string countryId)
        {
            RestClient<string> client = new RestClient<string>();
            client.URL = RestClientHelper.API_URL;

            PostDataObject item = new PostDataObject
            {
                callBackMethod = "Country/GetCountryCulture/",
                methodType = "Get",
                @params = "countryId=" + countryId
            };

            var result = await client.ReadDataPostAsync(item,
              ServiceManager.CurrentUser.GetToken());

            return result;
        }
    }
}
