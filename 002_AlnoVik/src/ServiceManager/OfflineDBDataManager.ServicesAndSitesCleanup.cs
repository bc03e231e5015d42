/*
 * Removes cached rows from the local SQLite store, either by country ID or by work order ID. Each
 * method builds a repository, queries the matching rows and awaits the deletion of each row in
 * turn. deleteLocalWorkOrder and deleteLocalSites share the class's woRepo field. deleteLocalSites
 * must run before deleteLocalWorkOrder, because it reads the work order to find its two site IDs.
 */
using System;
using System.Linq;
 
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;
using System.Linq.Expressions;
using AlnoVik.DL.SQLite;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {
        public async Task<int> clearFASLocalData(string CountryID)
        {
            FailerTypeViewRepository repo = new FailerTypeViewRepository();
            // Convert.ToInt32 turns a null CountryID into 0 and throws on non-numeric text, so the
            // failure-type rows are filtered by that number.
            int CID = Convert.ToInt32(CountryID);
            foreach (var model in repo.searchFor(ms => ms.Country_Id == CID))
            {
                await repo.deleteDataAsync(model);
            }

            // The result is 1 whether or not any rows matched.
            return 1;
        }

        public async Task<int> clearAllServicesLocalData(string CountryID)
        {
            AllServicesRepository repo = new AllServicesRepository();
            int CID = Convert.ToInt32(CountryID);
            // The same country filter as in clearFASLocalData, applied here to the all-services
            // table.
            foreach (var model in repo.searchFor(ms => ms.Country_Id == CID))
            {
                await repo.deleteDataAsync(model);
            }

            return 1;
        }

        public async Task<int> deleteFASLocalData(int PWO_ID)
        {
            FailerProjectServiceViewRepository repo = new FailerProjectServiceViewRepository();

            foreach (var model in repo.searchFor(ms => ms.PWO_ID == PWO_ID))
            {
                await repo.deleteDataAsync(model);
            }
            return 1;
        }

        public async Task<int> deleteLocalData(int PWO_Id)
        {
            WOServiceActivityRepository repo = new WOServiceActivityRepository();

            // Clears the work order's service activities first, then its generic ActivityModel
            // rows, which have the same PWO_Id.
            foreach (var model in repo.searchFor(ms => ms.PWO_Id == PWO_Id))
            {
                await repo.deleteDataAsync(model);
            }


            SQLiteTableOperation<ActivityModel> activityRepo = new SQLiteTableOperation<ActivityModel>();

            foreach (var model in activityRepo.searchFor(ms => ms.PWO_Id == PWO_Id))
            {
                await activityRepo.deleteDataAsync(model);
            }

            return 1;
        }

        public async Task<int> deleteLocalWorkOrder(int PWO_Id)
        {
            WorkOrderModel WOModel = woRepo.searchFor(ms => ms.PWO_Id == PWO_Id).FirstOrDefault();
            await woRepo.deleteDataAsync(WOModel);
            return 1;
        }

        public async Task<int> deleteLocalSites(int PWO_Id)
        {
            SiteInfoRepository silteInfoRepo = new SiteInfoRepository();

            WorkOrderModel WOModel = woRepo.searchFor(ms => ms.PWO_Id == PWO_Id).FirstOrDefault();
            // Returns 0 and deletes nothing when the work order is gone or either site ID is null.
            if (WOModel == null || WOModel.Site_A_ID == null || WOModel.Site_B_ID == null)
            {
                return 0;
            }

            // int.Parse throws when a site ID holds non-numeric text.
            int siteAId = int.Parse(WOModel.Site_A_ID);
            int siteBId = int.Parse(WOModel.Site_B_ID);

            SiteInfoModel SiteAModel = silteInfoRepo.searchFor(ms => ms.Site_ID == siteAId).FirstOrDefault();
            await silteInfoRepo.deleteDataAsync(SiteAModel);

            SiteInfoModel SiteBModel = silteInfoRepo.searchFor(ms => ms.Site_ID == siteBId).FirstOrDefault();
            await silteInfoRepo.deleteDataAsync(SiteBModel);

            return 1;
        }

        public async Task<int> deleteLocalWorkOrderItems(int PWO_Id)
        {
            // IDs below 1000000 skip deletion: for example, 999999 deletes no items but still
            // returns 1.
            if (PWO_Id >= 1000000)
            {
                try
                {
                    WorkOrderItemsRepository itemsRepo = new WorkOrderItemsRepository();

                    foreach (var model in itemsRepo.searchFor(ms => ms.PWO_Id == PWO_Id))
                    {
                        await itemsRepo.deleteDataAsync(model);
                    }
                }
                catch
                {
                }
            }

            return 1;
        }
    }
}
