/*
 * Reports client-side errors to the server's exception endpoint. Both Log overloads put the user
 * id, device info, message and stack trace into a PostDataObject's params and hand it to
 * SendAsync. SendAsync posts it with HttpClient directly instead of through RestClient and reduces
 * the reply to true or false.
 */
namespace AlnoVik.SAL
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using AlnoVik.Helpers.RestClient;
    using AlnoVik.MvvM.Models;
    using GalaSoft.MvvmLight.Ioc;
    using Newtonsoft.Json;
    using static Configuration.AppConfiguration;
    public class LoggerService
    {
        /// <summary>
        /// Takes the user id from the current user, so ServiceManager.CurrentUser must be set; that
        /// read happens here, before SendAsync's try block.
        /// </summary>
        public static async Task<bool> Log(Exception ex)
        {
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "Exceptions/AddMobileException/",
                methodType = "Post",
                @params = "loginId="+ServiceManager.CurrentUser.UserId+"&deviceInfo="+DeviceInfo+"&exceptionMessage="+ex.Message+"&stackTrace="+ex.StackTrace
            };
            return await SendAsync(postBody);
        }

        /// <summary>
        /// Uses the user id carried in logInfo, although SendAsync still reads the current user's
        /// token.
        /// </summary>
        public static async Task<bool> Log(LogInfo logInfo)
        {
            PostDataObject postBody = new PostDataObject()
            {
                callBackMethod = "Exceptions/AddMobileException/",
                methodType = "Post",
                @params = "loginId=" + logInfo.UserID + "&deviceInfo=" + logInfo.DeviceInfo + "&exceptionMessage=" + logInfo.ExceptionMessage + "&stackTrace=" + logInfo.StackTrace
            };
            return await SendAsync(postBody);
        }

        #region Private Methods
        private static async Task<bool> SendAsync(PostDataObject postBody)
        {
            try
            {
                var URL = RestClientHelper.API_URL;

                var request = new HttpRequestMessage()
                {
                    RequestUri = new Uri(URL),
                    Method = HttpMethod.Post
                };
                request.Headers.Add("token", ServiceManager.CurrentUser.GetToken());

                // The whole PostDataObject, route and params included, is serialized as the JSON
                // body, while the request URL is just API_URL.
                string data = JsonConvert.SerializeObject(postBody);

                request.Content = new StringContent(data, Encoding.UTF8, "application/json");
                var client = RestClientHelper.GetClient();
                var response = await client.SendAsync(request);
                
                // Returns true only when the status is a success and the body, read as a JSON
                // string, equals success in any letter case: "Success" gives true, "failed" gives
                // false.
                return response.IsSuccessStatusCode && JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result).ToLower().Equals("success");
            }
            catch (Exception)
            {
                // Any exception, such as a network failure or a body that is not a JSON string,
                // reports a connection error through RestClient<bool> and yields false instead of
                // throwing.
                RestClient<bool>.SendErrorConnection();
                return false;
            }
    }
    #endregion
}
}
