/*
 * Fetches a site's details from the sites/Readsiteinfo route, deserialized straight into a
 * SiteInfoModel. A fixed sample version is also provided.
 */
using AlnoVik.Enums;
using AlnoVik.Helpers;
using AlnoVik.Helpers.RestClient;
using AlnoVik.MvvM;
using AlnoVik.MvvM.Models;
using AlnoVik.MvvM.ViewModels;
using AlnoVik.ServiceManager;
using System.Threading.Tasks;

namespace AlnoVik.SAL
{
    public class SiteInfoService
    {
        /// <summary>
        /// The site id is sent as "id", and the token comes from CurrentUser.
        /// </summary>
        public static async Task<SiteInfoModel> GetWorkOrderSiteInfo(int SiteId)
        {
            var _webData = new RestClient<SiteInfoModel>();

            _webData.URL = RestClientHelper.API_URL;

            var data = new PostDataObject
            {
                callBackMethod = "/sites/Readsiteinfo/",
                methodType = "Get",
                @params = "id=" + SiteId.ToString()
            };

            return await _webData.ReadDataPostAsync(data, CurrentUser.GetToken());
        }
        /// <summary>
        /// Builds one hard-filled SiteInfoModel on the thread pool with no network call, whatever
        /// SiteId is passed.
        /// </summary>
        public static async Task<SiteInfoModel> GetWorkOrderSiteInfo_Static(int SiteId)
        {
            return await Task.Run(() =>
             {
                 return new SiteInfoModel { City = "Cairo", Customer = "aa", Location = "aa", Site_Code = "Site Code", Site_Name = "Site Name", Zone = "aaa" };
             });
        }
    }
}
