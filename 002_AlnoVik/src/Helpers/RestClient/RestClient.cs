using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AlnoVik.Configuration;
using AlnoVik.ServiceManager;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace AlnoVik.Helpers.RestClient
{
    /// <summary>
    /// Posts a PostDataObject to URL and reads the reply as T. The footer is told whether the
    /// server answered ("ConnectionStatus"); when it cannot be reached or answers with an error,
    /// the result is default(T); a token the server keeps refusing sends the user to the login page
    /// ("CRM" with "Invalid User.").
    /// </summary>
    public class RestClient<T>
    {
        public string URL { get; set; }

        public async Task<T> ReadDataPostAsync(PostDataObject data, string token)
        {
            try
            {
                var response = await PostAsync(data, "token", token);
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // The token is renewed once with the stored credentials; RefreshToken throws
                    // "Invalid User." when the server refuses them.
                    var user = new CurrentUserRepository().GetFirstOrDefault();
                    LoginServiceManager.RefreshToken(user);
                    response = await PostAsync(data, "token", user.Token);
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        throw new Exception("Invalid User.");
                }
                if (response.IsSuccessStatusCode)
                {
                    await SendConnectionStatus(true);
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
                await SendErrorConnection();
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException)
            {
                await SendErrorConnection();
            }
            catch (Exception ex) when (ex.Message.Contains("Invalid User."))
            {
                MessagingCenter.Send<object>(ex, "CRM");
            }
            return default(T);
        }

        /// <summary>
        /// Asks without a user token, with the application key instead (when isApplicationKey is
        /// true); default(T), i.e. false, when the server does not answer.
        /// </summary>
        public async Task<T> ReadIsServerValid(PostDataObject data, string applicationKey, bool isApplicationKey)
        {
            try
            {
                var response = await PostAsync(data, isApplicationKey ? "ApplicationKey" : "token", applicationKey, TimeSpan.FromSeconds(10));
                if (response.IsSuccessStatusCode)
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
            }
            catch (Exception)
            {
            }
            return default(T);
        }

        async Task<HttpResponseMessage> PostAsync(PostDataObject data, string header, string value, TimeSpan? timeout = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, URL);
            request.Headers.TryAddWithoutValidation(header, value);
            request.Content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
            using (var client = RestClientHelper.GetClient())
            {
                if (timeout.HasValue)
                    client.Timeout = timeout.Value;
                var response = await client.SendAsync(request);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
        }

        /// <summary>
        /// Tells the app the server is out of reach: the footer shows it and the work-order home
        /// page switches to offline use.
        /// </summary>
        public static Task SendErrorConnection() => SendConnectionStatus(false);

        static Task SendConnectionStatus(bool isConnected)
        {
            Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<string, bool>("App", "ConnectionStatus", isConnected));
            return Task.CompletedTask;
        }

        /// <summary>
        /// The address of the current server, which a failed login switches to.
        /// </summary>
        public static Task<string> GetAPIUrl()
        {
            return Task.FromResult(Server.Production);
        }
    }
}
