/*
 * SQLite tables for the data kept offline: queued uploads, document placeholders and counts,
 * contingencies, failure types, project services and the service catalogue. Most classes add
 * nothing to the shared table operations. The others add batch saves that return how many rows
 * were written, and deletes by country or work order that return how many rows matched, or -1 when
 * the delete reports an error.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    /// <summary>
    /// Queue of document uploads made offline.
    /// </summary>
    public class DocumentUploadRepository : SQLiteTableOperation<DocumentUpload_Sync>
    {
    }

    /// <summary>
    /// Offline document placeholders; Scope_Name tells "Wo", "Site" and "Project" apart.
    /// </summary>
    public class DocumentPlaceholderRepository : SQLiteTableOperation<DocumentPlaceholderModel>
    {
    }

    /// <summary>
    /// Offline document counts per work order and scope.
    /// </summary>
    public class DocumentScopeRepository : SQLiteTableOperation<DocumentScopeModel>
    {
    }

    /// <summary>
    /// Offline rows of miscellaneous services, with only the shared table operations.
    /// </summary>
    public class MiscellaneousOfflineRepository : SQLiteTableOperation<MiscellaneousOfflineTable>
    {
    }

    /// <summary>
    /// Offline contingencies of the work orders.
    /// </summary>
    public class WOContingencyServiceRepository : SQLiteTableOperation<ContingencyModel>
    {
        /// <summary>
        /// Stores contingencies created offline; returns how many were stored.
        /// </summary>
        public async Task<int> WOContingencyServicesync(List<ContingencyModel> contingencies)
        {
            // Counts only the inserts that report at least one row; e.g. three rows with one
            // failed insert return 2.
            int saved = 0;
            foreach (var contingency in contingencies)
                if (await insertDataAsync(contingency) > 0)
                    saved++;
            return saved;
        }
    }

    /// <summary>
    /// Offline failure types, per country.
    /// </summary>
    public class FailerTypeViewRepository : SQLiteTableOperation<SRFailureTYPESNAME>
    {
        public async Task<int> SaveFailureTypes(int Country_Id, List<SRFailureTYPESNAME> Failure_TYPES)
        {
            int saved = 0;
            foreach (var failureType in Failure_TYPES)
            {
                // The country is written onto the caller's objects before they are saved.
                failureType.Country_Id = Country_Id;
                var id = failureType.SR_Failure_TYPES_ID;
                // The match is by SR_Failure_TYPES_ID alone, whatever the country, so an id
                // already stored is updated, taking the new country, and is not inserted again.
                if ((searchFor(db => db.SR_Failure_TYPES_ID == id).Any() ? await editDataAsync(failureType) : await insertDataAsync(failureType)) > 0)
                    saved++;
            }
            return saved;
        }

        public async Task<int> DeleteFailerTypeData(string CountryID)
        {
            // Text that is not a number throws FormatException, and a null string gives country 0.
            int country = Convert.ToInt32(CountryID);
            var rows = searchFor(db => db.Country_Id == country);
            // Returns the number of rows found before the delete, e.g. 5 rows for the country give
            // 5.
            return await deleteAllDataAsync(rows) < 0 ? -1 : rows.Count;
        }
    }

    /// <summary>
    /// Offline project services a contingency can name, per work order.
    /// </summary>
    public class FailerProjectServiceViewRepository : SQLiteTableOperation<FailerProjectServices>
    {
        public async Task<int> SaveFailureProjectService(int PWO_ID, List<FailerProjectServices> items)
        {
            int saved = 0;
            foreach (var item in items)
            {
                // Each item is tied to this work order before it is saved.
                item.PWO_ID = PWO_ID;
                var id = item.Project_Services_ID;
                // The match is by Project_Services_ID alone, so a service already stored under
                // another work order is updated and moves to this one.
                if ((searchFor(db => db.Project_Services_ID == id).Any() ? await editDataAsync(item) : await insertDataAsync(item)) > 0)
                    saved++;
            }
            return saved;
        }

        public async Task<int> DeleteFailerProjectServiceData(int PWO_ID)
        {
            var rows = searchFor(db => db.PWO_ID == PWO_ID);
            // Returns the matched count, or -1 when the delete reports a negative result.
            return await deleteAllDataAsync(rows) < 0 ? -1 : rows.Count;
        }
    }

    /// <summary>
    /// Offline service catalogue, per country.
    /// </summary>
    public class AllServicesRepository : SQLiteTableOperation<GetAllService>
    {
        public async Task<int> SaveAllServices(int Country_ID, List<GetAllService> AllServices)
        {
            int saved = 0;
            foreach (var service in AllServices)
            {
                // The country is written onto each service before it is saved.
                service.Country_Id = Country_ID;
                var id = service.Service_ID;
                // The match is by Service_ID alone, across countries, as for failure types.
                if ((searchFor(db => db.Service_ID == id).Any() ? await editDataAsync(service) : await insertDataAsync(service)) > 0)
                    saved++;
            }
            return saved;
        }

        public async Task<int> DeleteAllServiceData(string CountryID)
        {
            // A non-numeric id throws here, before any row is read.
            int country = Convert.ToInt32(CountryID);
            var rows = searchFor(db => db.Country_Id == country);
            return await deleteAllDataAsync(rows) < 0 ? -1 : rows.Count;
        }
    }
}
