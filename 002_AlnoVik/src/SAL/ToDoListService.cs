/*
 * Reads the to-do lists for the current user's country, login and company, filtered by an action
 * string, and returns the first one.
 */
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class ToDoListService
    {
        public static async Task<ToDoList> ReadToDoList( string action)
        {
            var _webData = new RestClient<System.Collections.Generic.List<ToDoList>>();
            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/ToDoLists/ReadToDoList/",
                methodType = "Get",
                @params = string.Format("countryId={0}&loginId={1}&companyContactsId=0&companyId={2}&Action={3}&isTechnicion=1"
                , CurrentUser.CountryId, CurrentUser.UserId, CurrentUser.CompanyId , action)
            };

           // FirstOrDefault gives null for an empty list. companyContactsId and isTechnicion are
           // always sent as 0 and 1.
           return (await _webData.ReadDataPostAsync(data, CurrentUser.GetToken())).FirstOrDefault();
           
        }
    }
}
