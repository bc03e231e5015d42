/*
 * Sends a password change to the API: the old password, new password and creator mail go as a POST
 * body to Login/ChangePassword. The call is authorised with the current user's token, and the
 * server's reply comes back as a raw string.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.ServiceManager;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class ChangePasswordServices
    {
        public static async Task<String> ChangePasswordService(string OldPassword, string NewPassword, String CreatorMail)
        {
            var body = new
            {
                OldPassword,
                NewPassword,
                CreatorMail
            };
            RestClient<string> client = new RestClient<string>();
            client.URL = RestClientHelper.API_URL;

            PostDataObject item = new PostDataObject
            {
                @object = body,
                callBackMethod = "Login/ChangePassword",
                methodType = "POST",
                @params = ""
            };

            var result = await client.ReadDataPostAsync(item, CurrentUser.GetToken());
            return result;
        }
    }
}
