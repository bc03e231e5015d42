/*
 * Helpers for work-order items and sites that build their results locally rather than from the
 * server. Only the site lookup calls a service; it copies the returned site into a SiteModel.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;
using AlnoVik.Resx;
using Atlas.Models;
using Newtonsoft.Json;

namespace AlnoVik.ServiceManager
{
    public class ItemMasterServices
    {
        public Task<ItemMasterModel> GetItemMastersAsync(int ItemMaster_Id)
        {
            // Only the id is set; Category_Id stays 0.
            return Task.FromResult(new ItemMasterModel { ItemMaster_Id = ItemMaster_Id });
        }

        public WOItemLink SaveWorkOrderItemMasters(int PWO_Id, int Category_Id, int WO_ISP_Id, int ItemMaster_Id)
        {
            // Builds the link object and returns it; nothing is written to a table here.
            return new WOItemLink { PWO_Id = PWO_Id, Category_Id = Category_Id, WO_ISP_Id = WO_ISP_Id, ItemMaster_Id = ItemMaster_Id };
        }
    }

    public class CategoryServices
    {
        public Task<List<ItemCategory>> GetListOfCategoriesAsync(int Category_Id)
        {
            // Always a one-entry list that holds the given category id.
            return Task.FromResult(new List<ItemCategory> { new ItemCategory { Category_Id = Category_Id } });
        }
    }

    public class ItemSRServices
    {
        public WOItemLink SaveWorkOrderItemSR(int PWO_Id, int Category_Id, int WO_ISP_Id)
        {
            // ItemMaster_Id stays 0 on this link.
            return new WOItemLink { PWO_Id = PWO_Id, Category_Id = Category_Id, WO_ISP_Id = WO_ISP_Id };
        }
    }

    public class ItemSPServices
    {
        public WOItemLink SaveWorkOrderItemSP(int PWO_Id, int Category_Id, int WO_ISP_Id)
        {
            return new WOItemLink { PWO_Id = PWO_Id, Category_Id = Category_Id, WO_ISP_Id = WO_ISP_Id };
        }
    }

    public class ItemStatusServices
    {
        /// <summary>
        /// The status of an item kept offline.
        /// </summary>
        public string GetItemStatus()
        {
            // Every item gets the same offline-mode text, whatever its data.
            return AppResources.OfflineMode;
        }
    }

    public class SiteServices
    {
        public async Task<SiteModel> GetSitesAsync(int SiteId)
        {
            var site = await SiteInfoServiceManager.GetWorkOrderSiteInfo(SiteId);
            // Serialising and reading back as SiteModel copies each property with a matching name;
            // PWO_Id stays 0 unless the site data has one.
            return site == null ? null : JsonConvert.DeserializeObject<SiteModel>(JsonConvert.SerializeObject(site));
        }
    }
}
