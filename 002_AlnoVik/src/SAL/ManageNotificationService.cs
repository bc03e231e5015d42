/*
 * Wraps three notification calls to the API, each building a PostDataObject, pointing a typed
 * RestClient at RestClientHelper.API_URL and sending it with the current user's token. One reads
 * the mail notifications for a login and group. The other two post a received mail DTO to mark it
 * followed or not followed, and return the typed reply.
 */
using AlnoVik.DTO;
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System.Globalization;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class ManageNotificationService
    {
        public static async Task<ProcessMailResult> GetMailNotifications(int LoginId, int GroupId, string CountryId)
        {
            var cultureInfo = CultureInfo.CurrentUICulture.Name;

            // Contains is a substring test on the UI culture name, so "pt-BR" or "es-MX" keep the
            // given CountryId while "en-US" or "de-DE" send "0" instead.
            if (!cultureInfo.Contains("tr") && !cultureInfo.Contains("es") && !cultureInfo.Contains("pt"))
                CountryId = "0";

            RestClient<ProcessMailResult> client = new RestClient<ProcessMailResult>();
            client.URL = RestClientHelper.API_URL;

            PostDataObject item = new PostDataObject
            {
                callBackMethod = "/Notifications/GetMailNotifications/",
                methodType = "Get",
                @params = "loginID=" + LoginId.ToString() + "&groupId=" + GroupId.ToString() + "&CountryID=" + CountryId
            };

            var result = await client.ReadDataPostAsync(item, CurrentUser.GetToken());

            return result;
        }



        /// <summary>
        /// Differs from MailNotificationFollow only in its route; the DTO goes as the body with
        /// empty query params.
        /// </summary>
        public static async Task<SendProcessMailDTO> MailNotificationNotFollow(ReceiveProcessMailDTO ProcessMailDTO)
        {
            RestClient<SendProcessMailDTO> client = new RestClient<SendProcessMailDTO>();
            client.URL = RestClientHelper.API_URL;

            PostDataObject item = new PostDataObject
            {
                callBackMethod = "/Notifications/MailNotificationNotFollow/",
                methodType = "Post",
                @params = "",
                @object = ProcessMailDTO
            };

            var result = await client.ReadDataPostAsync(item, CurrentUser.GetToken());

            return result;
        }
        public static async Task<SendProcessMailDTO> MailNotificationFollow(ReceiveProcessMailDTO ProcessMailDTO)
        {
            RestClient<SendProcessMailDTO> client = new RestClient<SendProcessMailDTO>();
            client.URL = RestClientHelper.API_URL;

            PostDataObject item = new PostDataObject
            {
                callBackMethod = "/Notifications/MailNotificationFollow/",
                methodType = "Post",
                @params = "",
                @object = ProcessMailDTO
            };

            var result = await client.ReadDataPostAsync(item, CurrentUser.GetToken());

            return result;
        }

    }
}
