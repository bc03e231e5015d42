/*
 * Registers a push notification token with the server for a login id. The OS is sent as its
 * integer enum value.
 */
using AlnoVik.Configuration;
using AlnoVik.DL.SQLite;
using AlnoVik.Enums;
using AlnoVik.Helpers;
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace AlnoVik.SAL
{
    public class NotificationService
    {
       /// <summary>
       /// Returns the RestClient task directly, so the caller awaits the reply. For example, login
       /// 7, token "abc" and an OS with value 1 give
       /// "id=7&amp;notificationToken=abc&amp;pushNotificationOS=1".
       /// </summary>
       public static Task<string> UpdateUserGCM_Token(int loginId, string GCMToken , Platform OS)
        {
            var _webData = new RestClient<string>();
            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/Notifications/UpdatePushNotificationServiceToken",
                methodType = "POST",
                @params = "id=" + loginId.ToString() + "&notificationToken=" + GCMToken + "&pushNotificationOS="+ ((int)OS).ToString()
            };

            return _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }

    }
}
