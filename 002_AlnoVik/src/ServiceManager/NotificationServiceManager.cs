/*
 * Sends a user's push token and device platform to NotificationService and returns that task
 * directly, without awaiting it.
 */
using AlnoVik.Enums;
using AlnoVik.SAL;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class NotificationServiceManager
    {
        public static Task<string> UpdateUserGCM_Token(int loginId, string GCMToken, Platform OS)
        {
            return NotificationService.UpdateUserGCM_Token(loginId, GCMToken, OS);
        }

    }
}
