/*
 * Copies one work order's data into the local offline database and removes it again.
 * `addWODataTodb` fetches everything for the order in one server call and hands each part to a
 * matching save method. It then flags the stored order row as available offline and can start an
 * attachment download that reports its result through `MessagingCenter`. `clearDataFromDB` deletes
 * the same groups of data. It then either deletes the order row or only clears that flag, so the
 * two methods are used as a pair around the `Is_Available_Offline` field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;
using Xamarin.Forms;
using AlnoVik.DependencyServices.Notification;
using AlnoVik.DependencyServices.Download;
using AlnoVik.Resx;

namespace AlnoVik.ServiceManager
{
    public partial class OfflineDBDataManager
    {
        /// <summary>
        /// Returns 1 once every save has finished and the flag is written. Any exception inside the
        /// try returns -1, and whatever was saved before the failure stays in the database. The
        /// attachment download is only started, not awaited, so a result of 1 does not mean the
        /// files have arrived.
        /// </summary>
        public async static Task<int> addWODataTodb(WorkOrderModel CurrentWorkOrder)
        {

            try
            {

                // This single fetch feeds every later step that reads from `woAllData`. The
                // literal arguments are passed through unchanged.
                WOAllData woAllData = await WorkOrderServiceManager.ReadAllWorkOrderInfo(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentWorkOrder.Site_A_ID), 48, 1);
                //Contingency
                await new OfflineDBDataManager().insertWithSRContMilestone(woAllData.woContingencies.Contingencies, CurrentWorkOrder.PWO_Id);
                //Milestones
                await new OfflineDBDataManager().saveMilstoneToDB(woAllData.woMilestones.Milestones, CurrentWorkOrder.PWO_Id);
                //WO Items
                await OfflineDBDataManager.SaveWorkOrderItems(CurrentWorkOrder.PWO_Id, woAllData.woItems);
                //WO Site
                await new OfflineDBDataManager().insertWorkOerderSite(CurrentWorkOrder);
                //Project Services and WO Activities
                await OfflineDBDataManager.SaveWorkOrderServicesActivities(CurrentWorkOrder.PWO_Id, woAllData.woProjectServices, woAllData.woActivities);
                //Failure Type
                await OfflineDBDataManager.SaveFailureTypeView(Convert.ToInt32(CurrentUser.CountryId), woAllData.woFailureTypes);

                //Project service failer
                // Rebuilt from woProjectServices so the failure screen has one entry per project
                // service of this order, whatever the server sent.
                woAllData.woFailureProjectService = new List<FailerProjectServices>();
                // Builds one failure entry per project service, copying its ID, reference, order
                // ID and name. An empty service list saves an empty list. A null list throws here,
                // which makes the method return -1.
                foreach (var item in woAllData.woProjectServices)
                {
                    woAllData.woFailureProjectService.Add(new FailerProjectServices() { Project_Services_ID = item.PROJECT_SERVICES_ID, PROJECT_SERVICES_REF = item.PROJECT_SERVICES_REF, PWO_ID = item.PWO_Id, Service_Name = item.SERVICE_NAME });
                }
                await OfflineDBDataManager.SaveFailerProjectServiceView(CurrentWorkOrder.PWO_Id, woAllData.woFailureProjectService);
                //Service
                await OfflineDBDataManager.SaveAllService(Convert.ToInt32(CurrentUser.CountryId), woAllData.woServices);
                // Doucument Scope
                await new OfflineDBDataManager().insertDataInDocumentScopeOffline(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentUser.CompanyId), null, Convert.ToInt32(CurrentWorkOrder.Site_A_ID));
                //PWODocuments
                await new OfflineDBDataManager().SaveWODocumentsInDB(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.Master_Missions_ID, null, Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.WO_Ref);
                //Sites Documents
                await new OfflineDBDataManager().getWoDocuments(CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentWorkOrder.Site_A_ID), Convert.ToInt32(CurrentUser.CompanyId), CurrentWorkOrder.PWO_Id, CurrentWorkOrder.WO_Ref);
                //Projects Documents
                await new OfflineDBDataManager().saveDocumetDataIntoDB(CurrentWorkOrder.PWO_Id, CurrentWorkOrder.WO_Ref, CurrentWorkOrder.Master_Missions_ID, Convert.ToInt32(CurrentUser.CompanyId));
                //Miscellaneous Data
                await new OfflineDBDataManager().insertMiscellaneoulist_Offline(CurrentWorkOrder.PWO_Id, woAllData.woMiscellaneous);
                //Documents Name
                await new OfflineDBDataManager().insertDataInDocumentInfoOffline(woAllData.woDocumentInfo);


                // The order row must already exist locally. If it does not, `FirstOrDefault` gives
                // null, the next line throws, and the method returns -1 even though all the data
                // above was already saved.
                WorkOrderModel StoredWorkOrder = OfflineDBDataManager.woRepo.searchFor(wo => wo.PWO_Id == CurrentWorkOrder.PWO_Id).FirstOrDefault();
                // The flag is set only after all saves succeed, so a failure part way through
                // leaves the order not marked as offline.
                StoredWorkOrder.Is_Available_Offline = true;
                await OfflineDBDataManager.woRepo.editDataAsync(StoredWorkOrder);

                if (OfflineDBDataManager._WithAttachment)
                {
                    if (Device.OS == TargetPlatform.Android)
                    {
                        // The subscription is registered before the download starts, so the result
                        // message has a handler when it arrives. The handler unsubscribes itself
                        // after the first message, so each download produces one result
                        // notification.
                        MessagingCenter.Subscribe<string, bool>("Doc", "DownloadWODocs", (sender, IsDownloaded) =>
                        {

                            if (IsDownloaded)
                            {
                                DependencyService.Get<INotification>().NotificationWOAttachment(AppResources.AttachmentDownloadedSuccess, CurrentWorkOrder.WO_Ref, 5000);
                            }
                            else
                            {
                                DependencyService.Get<INotification>().NotificationWOAttachment(AppResources.AttachmentDownloadedFailuer, CurrentWorkOrder.WO_Ref, 5000);
                            }
                            MessagingCenter.Unsubscribe<string, bool>("Doc", "DownloadWODocs");
                        });
                        // Shows the "downloading" notification for this order's reference. Only
                        // Android gets any notifications.
                        DependencyService.Get<INotification>().NotificationWOAttachment(AppResources.downloading, CurrentWorkOrder.WO_Ref, 5000, true);
                    }
                    // Runs on every platform, but only Android has a subscriber listening for the
                    // outcome.
                    DependencyService.Get<IDownload>().DownloadWO_Files(CurrentWorkOrder.PWO_Id);

                }

                return 1;


            }
            catch (Exception)
            {

                return -1;
            }
        }

        /// <summary>
        /// There is no try/catch here, unlike in `addWODataTodb`, so any exception reaches the
        /// caller. When the method completes it always returns 1.
        /// </summary>
        public async static Task<int> clearDataFromDB(int CurrentWorkOrderId, bool notAssigned = false)
        {
           
			await OfflineDBDataManager.DeleteWorkOrderContingencies(CurrentWorkOrderId);
		    await OfflineDBDataManager.DeleteWorkOrderMilestones(CurrentWorkOrderId);
		    await OfflineDBDataManager.DeleteWorkOrderItems(CurrentWorkOrderId);
			// Document
			await OfflineDBDataManager.DeleteWorkOrderDocuments(CurrentWorkOrderId);
			await new OfflineDBDataManager().deleteDocuments(CurrentWorkOrderId);
			//Document Scope
			await new OfflineDBDataManager().deleteDocumentScope(CurrentWorkOrderId);
			// Service
			await new OfflineDBDataManager().deleteLocalData(CurrentWorkOrderId);
			// Failure types and services are removed by the user's country rather than by order.
			// These are the same keys `addWODataTodb` saves them under.
			await OfflineDBDataManager.DeleteFailureType(CurrentUser.CountryId);
			await OfflineDBDataManager.DeleteAllService(CurrentUser.CountryId);
			await OfflineDBDataManager.DeleteProjectService(CurrentWorkOrderId);
			//WO Site
			await new OfflineDBDataManager().deleteLocalSites(CurrentWorkOrderId);
            //WO Info
            if (notAssigned)
            {
                // With `notAssigned` set, the order row itself is removed.
                await OfflineDBDataManager.DeleteWorkOrderInfo(CurrentWorkOrderId);
            }
			else
			{
                // Otherwise the row is kept and only marked as no longer offline. As in
                // `addWODataTodb`, a missing row gives null and the next line throws.
                WorkOrderModel CurrentWorkOrder = OfflineDBDataManager.woRepo.searchFor(wo => wo.PWO_Id == CurrentWorkOrderId).FirstOrDefault();
				CurrentWorkOrder.Is_Available_Offline = false;
				await OfflineDBDataManager.woRepo.editDataAsync(CurrentWorkOrder);
			}

            return 1;

        }
    }
}
