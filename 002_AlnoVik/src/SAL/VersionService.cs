/*
 * Fetches the current app version for an operating system by posting a JSON envelope to the API
 * URL; the envelope names the server route and its parameters. Both public methods go through
 * GetVersion, and the synchronous one passes async=false so that every step blocks. If the status
 * is not a success, or if any exception is thrown, it reports a connection error, cleans up the
 * login view model and broadcasts "ConnetionFailed" through MessagingCenter. In those cases it
 * returns null, so callers must handle null.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using Newtonsoft.Json;

namespace AlnoVik.SAL
{
    public class VersionService
    {
        public static CurrentVersionResult GetCurrentVersion(string OS)
        {
          // With async=false, GetVersion never reaches an await, so its task is already complete
          // and this .Result returns at once.
          return  GetVersion(OS, false).Result;
        }
        public static async Task<CurrentVersionResult> GetCurrentVersionAsync(string OS) {

            var response = await GetVersion(OS);
            return response;
        }

        static async Task<CurrentVersionResult> GetVersion(string OS, bool async = true)
        {
            HttpRequestMessage request = new HttpRequestMessage()
            {
                RequestUri = new Uri(RestClientHelper.API_URL),
                Method = HttpMethod.Post,
            };
            request.Headers.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // The literal string "null" goes in the token header, so this call does not need a
            // signed-in user.
            request.Headers.Add("token","null");
            // The route travels in the body, and methodType is a string field in it; the HTTP verb
            // stays POST. An OS of "Android" gives params "operatingSystem=Android".
            var data = new PostDataObject()
            {
                callBackMethod = "/Versions/GetCurrentVersion/",
                methodType = "Get",
                @params = "operatingSystem=" + OS
            };
            string str = JsonConvert.SerializeObject(data);
            request.Content = new StringContent(str, Encoding.UTF8, "application/json");
            try
            {
                // A 30-second timeout that expires raises an exception, which the catch below
                // handles.
                HttpClient client = RestClientHelper.GetClient(); client.Timeout = new TimeSpan(0, 0, 30);
                HttpResponseMessage response;
                if (async)
                {
                    response = await client.SendAsync(request);
                }
                else
                {
                    response = client.SendAsync(request).Result;
                }
                // The body is read with .Result on both paths and deserialized into
                // CurrentVersionResult.
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<CurrentVersionResult>(response.Content.ReadAsStringAsync().Result);
                else
                {
                    RestClient<bool>.SendErrorConnection();
                    App.Locator.Login.Cleanup();
                    Xamarin.Forms.MessagingCenter.Send<object>(false, "ConnetionFailed");
                    return null;
                }
            }
            catch (Exception ex)
            {
                RestClient<bool>.SendErrorConnection();
                App.Locator.Login.Cleanup();
                Xamarin.Forms.MessagingCenter.Send<object>(false, "ConnetionFailed");
                Xamarin.Forms.MessagingCenter.Send<object>(ex, "CRM");
                return null;
            }

        }
    }
}
