/*
 * Local SQLite repositories for work order data, each getting its reads and writes from
 * SQLiteTableOperation over one row type. Two of them add bulk steps: storing services or
 * activities for a work order without duplicating rows already stored, and deleting a work order's
 * cached services.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.MvvM.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class WOServiceActivityRepository : SQLiteTableOperation<ProjectServiceModel>
    {
        /// <summary>
        /// An item is inserted only if no row shares its PWO_Id and PROJECT_SERVICES_ID, and PWO_Id
        /// is stamped on it first. Given three services with one already stored, the result is at
        /// most 2, because only inserts returning above zero count.
        /// </summary>
        public async Task<int> SaveWOServices(int PWO_Id, List<ProjectServiceModel> data)
        {
            int RowsCreated = 0;
            foreach (var Service in data)
            {
                if (!searchFor(db => db.PWO_Id == PWO_Id && db.PROJECT_SERVICES_ID == Service.PROJECT_SERVICES_ID).Any())
                {
                    Service.PWO_Id = PWO_Id;
                    if (await insertDataAsync(Service) > 0)
                        RowsCreated++;
                }
            }
            return RowsCreated;
        }

        /// <summary>
        /// Removes the work order's cached services and returns how many were removed.
        /// </summary>
        public async Task<int> DeleteActivityServices(int PWO_Id)
        {
            var rows = searchFor(db => db.PWO_Id == PWO_Id);
            // A negative result from the delete turns into -1; otherwise the count is the number
            // of matching rows found before deletion.
            return await deleteAllDataAsync(rows) < 0 ? -1 : rows.Count;
        }
    }

    public class ServiceActivityRepository : SQLiteTableOperation<ActivityModel>
    {
        public async Task<int> SaveServiceActivities(int PWO_Id, List<ActivityModel> activities)
        {
            int RowsCreated = 0;
            // Lookups and inserts go through this new instance rather than through the repository
            // itself. The rules match SaveWOServices, keyed on Subco_Project_Services_Slips_ID.
            var rep = new SQLiteTableOperation<ActivityModel>();
            foreach (var activity in activities)
            {
                if (!rep.searchFor(db => db.PWO_Id == PWO_Id && db.Subco_Project_Services_Slips_ID == activity.Subco_Project_Services_Slips_ID).Any())
                {
                    activity.PWO_Id = PWO_Id;
                    if (await rep.insertDataAsync(activity) > 0)
                        RowsCreated++;
                }
            }
            return RowsCreated;
        }
    }
    /// <summary>
    /// Declares no members; all behaviour comes from SQLiteTableOperation over its table type.
    /// </summary>
    public class WorkOrderItemsRepository : SQLiteTableOperation<WOItemModel>
    {

    }

    public class MilestonesOfflineRepository : SQLiteTableOperation<DL.SQLite.Tables.MilestonesOfflineTable>
    {

    }

    public class WOSyncLogRepository : SQLiteTableOperation<DL.SQLite.Tables.WOSyncLog>
    {

    }

    public class WOSyncLogDetailsRepository : SQLiteTableOperation<DL.SQLite.Tables.WOSyncLogDetails>
    {

    }

    public class LoggerRepository : SQLiteTableOperation<DL.SQLite.Tables.LoggerTable>
    {

    }

    public class ProfileSettingRepository : SQLiteTableOperation<DL.SQLite.Tables.ProfileSetting>
    {

    }
}
