using System.Net.Http;
using AlnoVik.Configuration;

namespace AlnoVik.Helpers.RestClient
{
    public static class RestClientHelper
    {
        /// <summary>
        /// The API address from the settings, read on every use.
        /// </summary>
        public static string API_URL
        {
            get { return AppSetting.WebApiURL; }
        }

        /// <summary>
        /// A new client on every call, so each caller can set its own timeout.
        /// </summary>
        public static HttpClient GetClient()
        {
            return new HttpClient();
        }
    }
}
