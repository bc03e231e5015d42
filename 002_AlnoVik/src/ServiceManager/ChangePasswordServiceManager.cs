/*
 * Passes a password change, with the old and new passwords and the creator's mail, to
 * ChangePasswordServices and returns its string reply.
 */
using AlnoVik.SAL;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class ChangePasswordServiceManager
    {
        public static async Task<string> ChangePasswordUserServiceManager(string OldPassword, string NewPassword, string CreatorMail)
        {
            return await ChangePasswordServices.ChangePasswordService(OldPassword, NewPassword, CreatorMail);
        }
    }
}
