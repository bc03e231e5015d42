/*
 * Keeps work orders in the local database for offline use and removes them again. Saving runs a
 * fixed sequence: each related part (milestones, document previews, document scopes, miscellaneous
 * data, contingencies, site, failure types and services) is written, most of them after deleting
 * the order's old rows of that kind. The work order row is inserted last, flagged offline, and
 * attachment download is started only if that insert succeeded. The static _WithAttachment flag
 * carries the choice from the two-argument save to the download step. Removal goes through two
 * overloads that call each other, then switches the stored order back to online mode. Results are
 * counts or 1 on success, and 0 once an exception is caught.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Atlas.Models;
using Xamarin.Forms;
using System.Security.Cryptography;
using System.Linq.Expressions;
using AlnoVik.ServiceManager.Repository;
using GalaSoft.MvvmLight.Messaging;
using AlnoVik.MvvM.Models;
using AlnoVik.DependencyServices.Download;
using Newtonsoft.Json;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {

        /// <summary>
        /// Shared repository for work order rows. It inserts the saved order, and rereads and edits
        /// the order when it returns to online mode.
        /// </summary>
        static WorkOrderRepository woRepo = new WorkOrderRepository();
        /// <summary>
        /// Set by the two-argument SaveWorkOrderOffline and read by DownloadAttachementOffline.
        /// Being static, the value stays for every later save, including the one-argument overload,
        /// until it is set again.
        /// </summary>
        public static bool _WithAttachment = false;


        //Delete Work Order From Database
        public static async Task<int> DeleteWorkOrderFromOffline(int CurrentWorkOrderId, bool DeleteDocument)
        {
            try
            {
                // With true, the call below has one int argument and binds to the overload whose
                // second parameter is optional. That overload calls back here with false, so both
                // branches reach clearDataFromDB; the true branch also marks the stored order
                // online afterwards.
                if (DeleteDocument)
                {

                    await DeleteWorkOrderFromOffline(CurrentWorkOrderId);

                }
                else
                {
                    // clearDataFromDB removes every part that addWODataTodb saves. If no local
                    // work order has this id it throws after the parts are gone, and the catch
                    // returns 0.
                    await clearDataFromDB(CurrentWorkOrderId);
                }
                // 1 is returned whenever nothing threw, whatever the nested calls returned.
                return 1;
            }
            catch (Exception ex)
            {
                // Any exception ends here as 0, including one from the nested overload while it
                // rereads or edits the stored order.
                return 0;
            }



        }

        /// <summary>
        /// notAssigned is never read. Only the id matters: the copy is removed and the order goes
        /// back to online mode. The result is 1 even when the inner delete returned 0.
        /// </summary>
        public static async Task<int> DeleteWorkOrderFromOffline(int CurrentWorkOrderId, int notAssigned = 0)
        {

            // Calling the bool overload with false stops the mutual recursion there. The stored
            // order is switched back only when that call reports 1.
            if (await DeleteWorkOrderFromOffline(CurrentWorkOrderId, false) == 1)
            {
                // The row is read again after its parts are cleared. The flag change is persisted
                // with editDataAsync.
                WorkOrderModel StoredWorkOrder = woRepo.searchFor(wo => wo.PWO_Id == CurrentWorkOrderId).FirstOrDefault();
                StoredWorkOrder.Is_Online_Mode = true;
                await woRepo.editDataAsync(StoredWorkOrder);
            }

            return 1;
        }


        //Save Work Order
        public static async Task<int> SaveWorkOrderOffline(WorkOrderModel CurrentWorkOrder, bool WithAttachment)
        {
            // Storing the flag first means DownloadAttachementOffline sees this value on this save
            // and on later saves.
            _WithAttachment = WithAttachment;
            return await addWODataTodb(CurrentWorkOrder);
        }
        /// <summary>
        /// Writes every related part first and the work order row last. The parts' own return
        /// values are not checked, so a part that failed inside its own catch still leaves the
        /// order saved. An exception that escapes a part skips the insert and returns 0: for
        /// example from int.Parse of CurrentUser.CountryId, or from the failure-type and service
        /// savers, which have no catch.
        /// </summary>
        public static async Task<int> SaveWorkOrderOffline(WorkOrderModel CurrentWorkOrder)
        {
            try
            {

                // If Milestones is null, Any() throws and the catch returns 0 before anything else
                // is saved.
                if (CurrentWorkOrder.Milestones.Any())
                    await SaveWorkOrderMilestones(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Milestones);

                

                await SaveWorkOrderDocuments(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.MastermissionId, CurrentWorkOrder.SiteId, CurrentWorkOrder.Company_Id, CurrentWorkOrder.WO_Ref);
                await SaveSiteDocuments(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.MastermissionId, CurrentWorkOrder.SiteId, CurrentWorkOrder.Company_Id, CurrentWorkOrder.WO_Ref);


                // SaveWorkOrderDocuments already calls SaveProjectDocuments, so it runs twice per
                // save. Each document save begins by deleting this order's DocumentInfo rows.
                await SaveProjectDocuments(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.MastermissionId, CurrentWorkOrder.SiteId, CurrentWorkOrder.Company_Id, CurrentWorkOrder.WO_Ref);

                // SiteContactId serves as the contact for both the counterpart and the work order
                // scope lookups.
                await SaveWorkOrderDocumentScope(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.MastermissionId, CurrentWorkOrder.SiteId, CurrentWorkOrder.Company_Id, CurrentWorkOrder.SiteContactId);


                // Only a non-empty list is saved. The country id is parsed from CurrentUser, and a
                // non-numeric value ends the whole save with 0.
                if (CurrentWorkOrder.Miscellaneous.Count > 0)
                {
                    await SaveMiscellaneousData(int.Parse(CurrentUser.CountryId), CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Miscellaneous);
                }


                // The check is on AllContingencies, but the list written is
                // Selected_Contingencies.
                if (CurrentWorkOrder.AllContingencies != null && CurrentWorkOrder.AllContingencies.Count > 0)
                    await SaveWorkOrderContingencies(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Selected_Contingencies);



                // The site is fetched and stored only when the order has a description.
                // SaveWorkOrderSites also fills SiteDetail on the order before the order is
                // inserted.
                if (!string.IsNullOrEmpty(CurrentWorkOrder.SiteDescription))
                    await SaveWorkOrderSites(CurrentWorkOrder);


                
                //save failure type and services
                  if (CurrentWorkOrder.Failure_Types!= null && CurrentWorkOrder.Failure_Types.Any())
                    await SaveFailureTypeView(int.Parse(CurrentUser.CountryId), CurrentWorkOrder.Failure_Types);

                    // Failure types and all services are keyed by the user's country, while
                    // failure project services are keyed by the order id.
                    if (CurrentWorkOrder.AllServices.Any())
                    await SaveAllService(int.Parse(CurrentUser.CountryId), CurrentWorkOrder.AllServices);

                  if (CurrentWorkOrder.Failure_ProjectServices != null && CurrentWorkOrder.Failure_ProjectServices.Any())
                        await SaveFailerProjectServiceView(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Failure_ProjectServices);

                // Both flags are set on the object before the insert, so the stored row carries
                // them.
                CurrentWorkOrder.Is_Available_Offline = true;
                CurrentWorkOrder.Manually_Set_Offline = true;


                var dataAdded = await woRepo.insertDataAsync(CurrentWorkOrder);

                // Attachments are requested only after a row was actually inserted. Whether a
                // download starts depends on _WithAttachment.
                if (dataAdded > 0)
                    await DownloadAttachementOffline(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.mission_id);

                return dataAdded;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Replaces the order's stored milestones. Old rows are deleted first, then the list is
        /// saved synchronously through the repository from DependencyService. Returns the saved
        /// count, or 0 if anything threw.
        /// </summary>
        public static async Task<int> SaveWorkOrderMilestones(int PWO_Id, List<MilestoneModel> WOMilestones)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteWorkOrderMilestones(PWO_Id);
                // Milestones are written unless the delete failed (-1); with nothing stored yet for
                // this order the delete reports 0 and the list is still saved.
                if (result >= 0)
                    saveResult = DependencyService.Get<IModelRepository<MilestoneModel>>().saveDataList(WOMilestones);
                
                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }



        /// <summary>
        /// Takes the order's own documents and keeps only the WO_Invoices and Milestones types; the
        /// match is case-sensitive and null type names are skipped. Each kept document is stored
        /// with its cached file as Base64 content. Returns the number saved, or 0 when nothing
        /// matched or anything threw.
        /// </summary>
        public static async Task<int> SaveWorkOrderDocuments(int PWO_Id, int? masterMissionId, int? SiteId, int? CompanyId, string WO_Ref)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteWorkOrderDocuments(PWO_Id);
                // As with milestones, documents are gathered unless the delete failed.
                if (result >= 0)
                {
                    var documents = AttachementServices.GetWorkOrderDocuments(PWO_Id);

                    // Runs between fetching and saving this method's documents. It deletes the
                    // order's DocumentInfo rows again and may store project documents. The
                    // DeleteDocInfo call below can remove those rows again when this method has
                    // documents of its own.
                    await SaveProjectDocuments(PWO_Id, masterMissionId, SiteId, CompanyId, WO_Ref);

                    var WODocumentsInfo = new List<DocumentInfo>();
                    foreach (var document in documents.Where(x =>x.DocumentTypeName != null
                    &&(x.DocumentTypeName.Equals("WO_Invoices")
                   || x.DocumentTypeName.Equals("Milestones"))))
                    {
                       
                        DocumentInfo newDocumentInfo = new DocumentInfo(document);
                        // The copy constructor fills the rest; DocumentId is then set to
                        // DocumentMasterId.
                        newDocumentInfo.DocumentId = document.DocumentMasterId;

                        // The content comes from the locally cached copy located by
                        // PreviewManager, not from a fresh download.
                        string path = PreviewManager.GetAttachementCachedPath(document);
                        newDocumentInfo.Base64FileContent = ImageResizer.Instance.ResizeImageToBase64(path, null, 100);
                        WODocumentsInfo.Add(newDocumentInfo);
                    }

                    if(WODocumentsInfo.Any())
                    {
                        // DeleteDocInfo runs before each batch is saved. The new list is stored
                        // unless that delete failed.
                        var documentsinfoResult = await DeleteDocInfo();
                        if (documentsinfoResult >= 0)
                            saveResult = await SaveDocumentsInfo(PWO_Id, WODocumentsInfo);
                    
                    }
                }

                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        /// <summary>
        /// Same steps as SaveWorkOrderDocuments, with the order's site documents as the source. Its
        /// delete goes through DeleteSiteWorkOrderDocuments, which clears the same DocumentInfo
        /// rows for the order.
        /// </summary>
        public static async Task<int> SaveSiteDocuments(int PWO_Id, int? masterMissionId, int? SiteId, int? CompanyId, string WO_Ref)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteSiteWorkOrderDocuments(PWO_Id);
                if (result >= 0)
                {
                    var documents = AttachementServices.GetWorkOrderSiteDocuments(PWO_Id);

                    var WODocumentsInfo = new List<DocumentInfo>();
                    foreach (var document in documents.Where(x => x.DocumentTypeName != null
                    && (x.DocumentTypeName.Equals("WO_Invoices")
                   || x.DocumentTypeName.Equals("Milestones"))))
                    {
                     
                        DocumentInfo newDocumentInfo = new DocumentInfo(document);
                        newDocumentInfo.DocumentId = document.DocumentMasterId;

                        string path = PreviewManager.GetAttachementCachedPath(document);
                        newDocumentInfo.Base64FileContent = ImageResizer.Instance.ResizeImageToBase64(path, null, 100);
                        WODocumentsInfo.Add(newDocumentInfo);
                    }

                    if (WODocumentsInfo.Any())
                    {
                        var documentsinfoResult = await DeleteDocInfo();
                        if (documentsinfoResult >= 0)
                            saveResult = await SaveDocumentsInfo(PWO_Id, WODocumentsInfo);

                    }
                }

                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        /// <summary>
        /// Project documents are looked up by mission, company, site and order id, in that argument
        /// order, which differs from this method's parameter order. Filtering, conversion and the
        /// delete-then-save steps match the other two document savers.
        /// </summary>
        async static Task<int> SaveProjectDocuments(int PWO_Id, int? masterMissionId, int? SiteId, int? CompanyId, string WO_Ref)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteSiteWorkOrderDocuments(PWO_Id);
                if (result >= 0)
                {
                    var documents = AttachementServices.GetWorkOrderProjectDocuments(masterMissionId, CompanyId, SiteId, PWO_Id);

                    var WODocumentsInfo = new List<DocumentInfo>();
                    foreach (var document in documents.Where(x => x.DocumentTypeName != null
                    && (x.DocumentTypeName.Equals("WO_Invoices")
                   || x.DocumentTypeName.Equals("Milestones"))))
                    {
                        DocumentInfo newDocumentInfo = new DocumentInfo(document);
                        newDocumentInfo.DocumentId = document.DocumentMasterId;

                        string path = PreviewManager.GetAttachementCachedPath(document);

                        newDocumentInfo.Base64FileContent = ImageResizer.Instance.ResizeImageToBase64(path, null, 100);
                        WODocumentsInfo.Add(newDocumentInfo);
                    }

                    if (WODocumentsInfo.Any())
                    {
                        var documentsinfoResult = await DeleteDocInfo();
                        if (documentsinfoResult >= 0)
                            saveResult = await SaveDocumentsInfo(PWO_Id, WODocumentsInfo);

                    }
                }

                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }


        /// <summary>
        /// Counterpart scopes for the company and contact are fetched, tagged CounterpartScope and
        /// saved. Only when that list has entries are the order's own scopes fetched, tagged
        /// DocumentScopeId, given the contact id, saved one by one and linked to the order. Returns
        /// 1 on completion even if nothing was found, and 0 on any exception, including a null list
        /// from either lookup.
        /// </summary>
        public static async Task<int> SaveWorkOrderDocumentScope(int? PwoId, int? MastermissionId, int? SiteId, int? CompanyId, int? ComapnyContactId)
        {
            try
            {
                var counterpartScope = await AttachementServices.GetCounterPartDocumentScope(CompanyId, ComapnyContactId);

                SqliteRepository<DocumentScopeQuery> documentScopeQueries = new SqliteRepository<DocumentScopeQuery>();
                foreach (var item in counterpartScope)
                {
                    item.TypeOf = "CounterpartScope";
                }

                // The save result is not checked. The counterpart rows are stored before the order
                // scopes are looked up.
                documentScopeQueries.saveDataList(counterpartScope);

                if (counterpartScope.Count > 0)
                {
                    var documentScopeQuery = await AttachementServices.GetWorkOrderDocumentScope(PwoId, MastermissionId, SiteId, CompanyId, ComapnyContactId);

                    foreach (var item in documentScopeQuery)
                    {
                        item.TypeOf = "DocumentScopeId";
                        item.ComapnyContactId = ComapnyContactId;
                        documentScopeQueries.saveData(item);
                    }
                    
                    // Runs after all order scopes are saved, so every row still holding PWO_Id 0
                    // gets the id in one pass.
                    await SaveWorkseOrderDocAssociation(PwoId, documentScopeQueries);
                }
                return 1;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Saves the batch with one async list call. Returns its count, or 0 if it threw.
        /// </summary>
        async static Task<int> SaveDocumentsInfo(int PWO_Id, List<DocumentInfo> WODocumentsInfo)
        {
            try
            {
                int saveResult = 0;
                SqliteRepository<DocumentInfo> sqliteRepo = new SqliteRepository<DocumentInfo>();
                saveResult = await sqliteRepo.saveDataListAsync(WODocumentsInfo);
                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Stores the list itself, then a MiscServicesPWO_ID row that links the same list to the
        /// order. saveResult is overwritten by the second save, so the method returns the result of
        /// the link save, not the item count.
        /// </summary>
        private static async Task<int> SaveMiscellaneousData(int CountryId, int PwoId, List<MiscellaneousGet> MiscellaneousList)
        {
            try
            {
                int saveResult = 0;
                
                if (MiscellaneousList.Count > 0)
                {
                    SqliteRepository<MiscellaneousGet> sqliteRepository = new SqliteRepository<MiscellaneousGet>();
                    saveResult = await sqliteRepository.saveDataListAsync(MiscellaneousList);

                    MiscServicesPWO_ID miscServicesPWO_ID = new MiscServicesPWO_ID
                    {
                        PWO_ID = PwoId,
                        MiscServices = MiscellaneousList
                    };
                    SqliteRepository<MiscServicesPWO_ID> miscServicesRepository = new SqliteRepository<MiscServicesPWO_ID>();
                    saveResult = await miscServicesRepository.saveDataAsync(miscServicesPWO_ID);
                }

                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Deletes the order's contingencies, matched on PWO_ID, then saves the given list
        /// asynchronously through the DependencyService repository.
        /// </summary>
        public static async Task<int> SaveWorkOrderContingencies(int PWO_Id, List<ContingencyModel> WOContingencies)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteWorkOrderContingencies(PWO_Id);
                // Saved unless the delete failed; the save count is returned.
                if (result >= 0)
                    saveResult = await DependencyService.Get<IModelRepository<ContingencyModel>>().saveDataListAsync(WOContingencies);

                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Saves services first, and activities only when the service save reported more than 0.
        /// The activity result is not used and 1 is returned either way. There is no catch, so
        /// exceptions reach the caller.
        /// </summary>
        async static Task<int> SaveWorkOrderServicesActivities(int PWO_Id, List<ProjectServiceModel> WOServcies, List<ActivityModel> WOActivities)
        {

            var WOServiceResult = await new WOServiceActivityRepository().SaveWOServices(PWO_Id, WOServcies);
            if (WOServiceResult > 0)
            {
                var WOActivityResult = await new ServiceActivityRepository().SaveServiceActivities(PWO_Id, WOActivities);
            }

            return 1;
        }

        /// <summary>
        /// Deletes the order's items, then fills each item with category, master, ISR, ISP and
        /// status data from the item services before saving the whole list.
        /// </summary>
        private static async Task<int> SaveWorkOrderItems(int PWO_Id, List<WOItemModel> WOItems)
        {
            try
            {
                int saveResult = 0;
                var result = await DeleteWorkOrderItems(PWO_Id);
                if (result >= 0)
                {


                    foreach (WOItemModel item in WOItems)
                    {
                        // An error on one item is swallowed, such as an empty category list or a
                        // missing item master. That item keeps whatever fields were set before the
                        // failure and is still saved.
                        try
                        {
                            AlnoVik.MvvM.Models.ItemMasterModel itemMaster = await new ItemMasterServices().GetItemMastersAsync(item.ItemMaster_Id);
                            var category = await new CategoryServices().GetListOfCategoriesAsync(itemMaster.Category_Id);
                            // Only the first category returned is kept.
                            item.Category = category[0];
                            item.Master = new ItemMasterServices().SaveWorkOrderItemMasters(PWO_Id, itemMaster.Category_Id, item.WO_ISP_Id, item.ItemMaster_Id);
                            item.ISR = new ItemSRServices().SaveWorkOrderItemSR(PWO_Id, itemMaster.Category_Id, item.WO_ISP_Id);
                            item.ISP = new ItemSPServices().SaveWorkOrderItemSP(PWO_Id, itemMaster.Category_Id, item.WO_ISP_Id);
                            item.ItemStatus = new ItemStatusServices().GetItemStatus();
                        }
                        catch
                        {
                        }
                    }
                }

                // The item list is saved even when the delete above failed; in that case no
                // enrichment was done.
                SqliteRepository<WOItemModel> wOItemModels = new SqliteRepository<WOItemModel>();
                saveResult = await wOItemModels.saveDataListAsync(WOItems);
                return saveResult;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Fetches the site by SiteId, stores it and sets SiteDetail on the order. Returns 1 when a
        /// site was found and 0 when none was. A null SiteId also gives 0, because .Value throws
        /// into the catch.
        /// </summary>
        async static Task<int> SaveWorkOrderSites(WorkOrderModel currentWorkOrder)
        {

            try
            {
                currentWorkOrder.SiteDetail = await new SiteServices().GetSitesAsync(currentWorkOrder.SiteId.Value);
                if (currentWorkOrder.SiteDetail != null)
                {
                    SqliteRepository<SiteModel> sqliteRepo = new SqliteRepository<SiteModel>();
                    // saveData is synchronous and its result is not checked; 1 is returned after
                    // it regardless.
                    sqliteRepo.saveData(currentWorkOrder.SiteDetail);
                    return 1;
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// This saver and the two below pass straight through to their repositories and return the
        /// repository's result. With no catch of their own, an exception aborts
        /// SaveWorkOrderOffline before the order row is inserted.
        /// </summary>
        async static Task<int> SaveFailureTypeView(int Country_Id, List<SRFailureTYPESNAME> Failure_TYPES)
        {
            var failurType = await new FailerTypeViewRepository().SaveFailureTypes(Country_Id, Failure_TYPES);
            return failurType;
        }

        async static Task<int> SaveFailerProjectServiceView(int PWO_ID, List<FailerProjectServices> failureProjectServices)
        {
            var failureProject = await new FailerProjectServiceViewRepository().SaveFailureProjectService(PWO_ID, failureProjectServices);
            return failureProject;
        }

        async static Task<int> SaveAllService(int Country_ID, List<GetAllService> AllServices)
        {
            var allservices = await new AllServicesRepository().SaveAllServices(Country_ID, AllServices);
            return allservices;
        }






        static async Task<int> DeleteWorkOrderMilestones(int PWO_Id)
        {
            // Removes every local milestone of the order and returns the count, or -1 on failure,
            // which the save methods check before saving.
            return await DependencyService.Get<IModelRepository<MilestoneModel>>().deleteDataAsync(x => x.PWO_Id == PWO_Id);
        }


        static async Task<int> DeleteWorkOrderContingencies(int PWO_Id)
        {
            return await DependencyService.Get<IModelRepository<ContingencyModel>>().deleteDataAsync(x => x.PWO_ID == PWO_Id);
        }

        /// <summary>
        /// Failure types and all services are deleted by a country id passed as a string, while the
        /// savers receive the id parsed to int.
        /// </summary>
        static async Task<int> DeleteFailureType(string CountryID)
        {
            return await new FailerTypeViewRepository().DeleteFailerTypeData(CountryID);
        }

        static async Task<int> DeleteAllService(string CountryID)
        {
            return await new AllServicesRepository().DeleteAllServiceData(CountryID);
        }

        static async Task<int> DeleteProjectService(int PWO_ID)
        {
            return await new FailerProjectServiceViewRepository().DeleteFailerProjectServiceData(PWO_ID);
        }

        static async Task<int> DeleteWorkOrderServiceActivity(int PWO_Id)
        {
            return await new WOServiceActivityRepository().DeleteActivityServices(PWO_Id);
        }

        /// <summary>
        /// Removes the work order row itself, unlike the neighbouring helpers, which remove its
        /// parts.
        /// </summary>
        static async Task<int> DeleteWorkOrderInfo(int PWO_Id)
        {
            return await DependencyService.Get<IModelRepository<WorkOrderModel>>().deleteDataAsync(x => x.PWO_Id == PWO_Id);
        }

        /// <summary>
        /// Sites are deleted through SiteRepository by PWO_Id rather than through a
        /// DependencyService repository.
        /// </summary>
        static async Task<int> DeleteWorkOrderSites(int PWO_Id)
        {
            return await new SiteRepository().deleteDataAsync(x => x.PWO_Id == PWO_Id);
        }

        static async Task<int> DeleteWorkOrderItems(int PWO_Id)
        {
            return await DependencyService.Get<IModelRepository<WOItemModel>>().deleteDataAsync(x => x.PWO_Id == PWO_Id);
        }


        static async Task<int> DeleteWorkOrderDocuments(int PWO_Id)
        {

            return await DependencyService.Get<IModelRepository<DocumentInfo>>().deleteDataAsync(x => x.PWO_ID == PWO_Id);

        }

        static async Task<int> DeleteWorkOrderDocumentScopes(int PWO_Id)
        {
            return await DependencyService.Get<IModelRepository<DocumentScopeQuery>>().deleteDataAsync(x => x.PWO_Id == PWO_Id);
        }

        static async Task<int> DeleteMiscellaneousData(int PWO_Id)
        {
            return await DependencyService.Get<IModelRepository<MiscellaneousGetServices>>().deleteDataAsync(x => x.PWO_ID == PWO_Id);
        }

        /// <summary>
        /// Site documents share the DocumentInfo table and the order filter. This call therefore
        /// also removes the order's work order and project document rows.
        /// </summary>
        static Task<int> DeleteSiteWorkOrderDocuments(int PWO_Id)
        {
            return DeleteWorkOrderDocuments(PWO_Id);
        }

        /// <summary>
        /// Removes the stored document previews.
        /// </summary>
        static Task<int> DeleteDocInfo()
        {
            // The filter is not limited to one order. Every row with content is deleted, whichever
            // work order it belongs to, while rows with null content stay.
            return DependencyService.Get<IModelRepository<DocumentInfo>>().deleteDataAsync(x => x.Base64FileContent != null);
        }

        /// <summary>
        /// Ties the scope rows saved without a work order to this one.
        /// </summary>
        static async Task SaveWorkseOrderDocAssociation(int? PwoId, SqliteRepository<DocumentScopeQuery> documentScopeQueries)
        {
            // searchFor scans the whole table, so any row holding PWO_Id 0 is relinked, including
            // rows from the counterpart save or from earlier calls. A null PwoId writes 0 back,
            // leaving those rows unlinked.
            foreach (var scope in documentScopeQueries.searchFor(x => x.PWO_Id == 0))
            {
                scope.PWO_Id = PwoId ?? 0;
                await documentScopeQueries.editDataAsync(scope);
            }
        }

        static Task DownloadAttachementOffline(int PWO_Id, int? mission_id)
        {
            // The flag from the last two-argument save decides whether DownloadWO_Files is called.
            // No result is awaited, and the already completed task is returned at once.
            if (_WithAttachment)
                DependencyService.Get<IDownload>().DownloadWO_Files(PWO_Id);
            return Task.CompletedTask;
        }
    }
}
