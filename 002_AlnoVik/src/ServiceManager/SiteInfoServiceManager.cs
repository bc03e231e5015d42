/*
 * Hands a site id straight to SiteInfoService and returns its site info model unchanged, with no
 * further handling.
 */
using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public static class SiteInfoServiceManager
    {
        public static async Task<MvvM.Models.SiteInfoModel> GetWorkOrderSiteInfo(int SiteId)
        {
            return await SiteInfoService.GetWorkOrderSiteInfo(SiteId);
        }
    }
}
