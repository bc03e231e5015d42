/*
 * Copies work-order data fetched online into local offline tables, and clears milestone and
 * contingency rows for an order. Each insert method builds its own repository, walks its input,
 * and skips any record whose key is already stored, so running a sync again adds no duplicate
 * rows. Site details and failure types are first fetched through service managers, then stored.
 * Every method returns 1 once its loop ends.
 */
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {

        private async Task<int> insertMiscellaneoulist_Offline(int PwoId, List<MiscellaneousGet> MiscellaneousList)
        {
            MiscellaneousOfflineRepository MiscellaneousOfflineRep = new MiscellaneousOfflineRepository();
            foreach (var miscellaneous in MiscellaneousList)
            {
                // The stored category id is a string, so the id is converted before the lookup to
                // match the column type.
                var cid = miscellaneous.SR_Doc_Category_Id.ToString();

                // The duplicate key is the order plus the category, so the same category is stored
                // again for each different order.
                if (MiscellaneousOfflineRep.searchFor(db => db.PWO_Id == PwoId && db.SR_Doc_Category_Id == cid).Any())
                    continue;

                await MiscellaneousOfflineRep.insertDataAsync(new MiscellaneousOfflineTable { PWO_Id = PwoId, SR_Doc_Category_Name = miscellaneous.SR_Doc_Category_Name.ToString(), SR_Doc_Category_Id = miscellaneous.SR_Doc_Category_Id.ToString(), SR_Doc_Type_Name = miscellaneous.SR_Doc_Type_Name.ToString(), SR_Doc_Type_Id = miscellaneous.SR_Doc_Type_Id.ToString() });

            }
            return 1;
        }

        private async Task<int> insertWithSRContMilestone(List<ContingencyModel> WOContingencies, int PWO_Id)
        {
            WOContingencyServiceRepository contingencyRepo = new WOContingencyServiceRepository();

            foreach (var contingency in WOContingencies)
            {


                // Contingencies are matched on their service id alone, so a row already saved
                // under another order is skipped, not re-linked to this order.
                if (contingencyRepo.searchFor(db => db.SR_WO_Contingency_Services_ID == contingency.SR_WO_Contingency_Services_ID).Any())
                    continue;

                // This sets the order id on the caller's own model object before it is inserted.
                contingency.PWO_ID = PWO_Id;

                await contingencyRepo.insertDataAsync(contingency);
            }

            return 1;
        }

        private async Task<int> insertWOItem(int PWO_Id, List<WOItemModel> WOItems)
        {
            WorkOrderItemsRepository WorkOrderItemsRepo = new WorkOrderItemsRepository();
            foreach (var item in WOItems)
            {

                // An item already stored for this order under the same part number is skipped, so
                // rerunning the sync adds no duplicate rows.
                if (WorkOrderItemsRepo.searchFor(db => db.PWO_Id == PWO_Id && db.Sup_PN == item.Sup_PN).Any())
                    continue;

                // As with contingencies, the order id is written onto the caller's item object
                // itself.
                item.PWO_Id = PWO_Id;

                await WorkOrderItemsRepo.insertDataAsync(item);
            }
            return 1;
        }

        private async Task<int> insertWorkOerderSite(WorkOrderModel currentWorkOrder)
        {

            SiteInfoRepository SiteInfoRepo = new SiteInfoRepository();
            // Either site id may be null, and then that site is skipped; a non-null id must be
            // numeric for int.Parse.
            if (currentWorkOrder.Site_A_ID != null)
            {
                int Site_A_ID = int.Parse(currentWorkOrder.Site_A_ID);
                // The site details are fetched from the service before the local check, so a
                // network call is made even when the site is already stored.
                var SiteAinfo = await SiteInfoServiceManager.GetWorkOrderSiteInfo(Site_A_ID);
                SiteAinfo.Site_ID = Site_A_ID;
                // Sites are keyed by Site_ID only, so orders that share a site reuse one stored
                // row.
                if (SiteInfoRepo.searchFor(st => st.Site_ID == Site_A_ID).Any()) { }
                else
                { await SiteInfoRepo.insertDataAsync(SiteAinfo); }
            }
            if (currentWorkOrder.Site_B_ID != null)
            {
                int Site_B_ID = int.Parse(currentWorkOrder.Site_B_ID);
                var SiteB_info = await SiteInfoServiceManager.GetWorkOrderSiteInfo(Site_B_ID);
                SiteB_info.Site_ID = Site_B_ID;
                if (SiteInfoRepo.searchFor(st => st.Site_ID == Site_B_ID).Any()) { }
                else
                { await SiteInfoRepo.insertDataAsync(SiteB_info); }


            }


            return 1;
        }

        private async Task<int> deleteMilestones(int PWO_Id)
        {
            MilestoneRepository MilestoneRepo = new MilestoneRepository();
            // Each milestone matched for the order is deleted as its own row, one awaited call at
            // a time.
            foreach (var Milestone in MilestoneRepo.searchFor(ms => ms.PWO_Id == PWO_Id))
            {

                await MilestoneRepo.deleteDataAsync(Milestone);
            }
            return 1;
        }

        private async Task<int> deleteWithSRContMilestone(int PWO_Id)
        {
            WOContingencyServiceRepository contingencyRepo = new WOContingencyServiceRepository();
            // Contingencies are removed by order id, so only rows linked to this order by
            // insertWithSRContMilestone are cleared.
            foreach (var contingency in contingencyRepo.searchFor(ms => ms.PWO_ID == PWO_Id))
            {

                await contingencyRepo.deleteDataAsync(contingency);
            }
            return 1;


        }



        public async System.Threading.Tasks.Task<int> Before_FillFailureTypeModel(string CountryID)
        {
            FailerTypeViewRepository FailureTypeVieRepo = new FailerTypeViewRepository();
            // The country id arrives as a string; Convert.ToInt32 throws for text that is not a
            // number.
            var failureTypes = await ContingencyServiceManager.ReadFailure_TYPES(Convert.ToInt32(CountryID));
            foreach (var SRFailureTYPESNAME in failureTypes)
            {
                var failureTypeId = SRFailureTYPESNAME.SR_Failure_TYPES_ID;

                // Failure types are keyed by their id alone, so types already stored are skipped
                // whichever country they were loaded for.
                if (FailureTypeVieRepo.searchFor(db => db.SR_Failure_TYPES_ID == failureTypeId).Any())
                    continue;

                await FailureTypeVieRepo.insertDataAsync(SRFailureTYPESNAME);

            }

            return 1;
        }


    }





}
