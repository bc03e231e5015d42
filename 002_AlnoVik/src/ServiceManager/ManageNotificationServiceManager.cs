/*
 * Forwards mail notification calls to ManageNotificationService: fetching a user's process mails
 * by login, group and country, and sending a follow or not-follow choice. Both choices take the
 * same received DTO and return the service's reply DTO.
 */
using AlnoVik.DTO;
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class ManageNotificationServiceManager
    {
        public static async Task<ProcessMailResult> GetMailNotifications(int LoginId,int GroupId,string CountryId)
        {
            return await ManageNotificationService.GetMailNotifications(LoginId,GroupId, CountryId);
        }

        public static async Task<SendProcessMailDTO> MailNotificationFollow(ReceiveProcessMailDTO ProcessMailDTO)
        {
            return await ManageNotificationService.MailNotificationFollow(ProcessMailDTO);
        }

        public static async Task<SendProcessMailDTO> MailNotificationNotFollow(ReceiveProcessMailDTO ProcessMailDTO)
        {
            return await ManageNotificationService.MailNotificationNotFollow(ProcessMailDTO);
        }
    }
}
