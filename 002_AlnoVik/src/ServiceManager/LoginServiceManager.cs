/*
 * Two classes meet here. LoginServiceManager forwards login, a blocking login and token refresh to
 * LoginService, and CurrentUser exposes the fields of the stored signed-in user. Each CurrentUser
 * property builds a new CurrentUserRepository and reads its first row, so it reflects the stored
 * row at that moment rather than a cached copy. GetToken links the two: it loads that row and
 * calls RefreshToken when the token is missing or more than twenty minutes old.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.DTO;
using AlnoVik.SAL;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class LoginServiceManager
    {
        public static async Task<TokenDTO> Login(string Mail, string Password)
        {
            return await LoginService.Login(Mail, Password);
        }
        /// <summary>
        /// Synchronous counterpart of Login, for callers that cannot await.
        /// </summary>
        public static TokenDTO LoginSync(string Mail, string Password)
        {
            return LoginService.LoginSync(Mail, Password);
        }
        public static void RefreshToken(CurrentUserTable user)
        {
            LoginService.RefreshToken(user);
        }
    }

    public class CurrentUser
   {
        public static int UserId
        {
            get
            {
                // GetFirstOrDefault is read twice, once for the null check and again for the
                // value. With no stored row, UserId falls back to 0.
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                if (currentUserRepository.GetFirstOrDefault() == null)
                    return 0;
                else
                    return currentUserRepository.GetFirstOrDefault().UserId;
            }
        }

        public static string CountryId
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().CountryId;
            }
        }
        public static string CompanyId
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().CompanyId;
            }
        }
        public static string BranchId
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().BranchId;
            }
        }
        public static string CompanyName
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().CompanyName;
            }
        }
        public static string Email
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().Email;
            }
        }
        
        public static int CompanyContactId
        {
            get
            {
                CurrentUserRepository currentUserRepository = new CurrentUserRepository();
                return currentUserRepository.GetFirstOrDefault().CompanyContactId;
            }
        }

        /// <summary>
        /// Gets the current user's token, and refreshes it if needed
        /// </summary>
        /// <returns>Token</returns>
        public static string GetToken()
        {
            var currentUserRepository = new CurrentUserRepository();
            var currentUser = currentUserRepository.GetFirstOrDefault();

            // Starts at 30, above the 20-minute limit. The value only matters when a user exists,
            // and then it is replaced by the real age of the saved token.
            var timePassedMin = 30.0;
            if (currentUser != null)
                timePassedMin = (System.DateTime.Now - currentUser.Saved_Time).TotalMinutes;

            // Refreshes when the saved token is more than 20 minutes old or absent. Saved 25
            // minutes ago gives 25 > 20 and a refresh; saved 5 minutes ago with a token present
            // keeps it.
            if (currentUser != null && (timePassedMin > 20 || currentUser.Token == null))
                LoginServiceManager.RefreshToken(currentUser);

            // With no stored user there is no token.
            return currentUser?.Token;
        }
    }
}
