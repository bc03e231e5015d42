using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Connection;
using AlnoVik.MvvM.Models;
using Atlas.Models;
using Xamarin.Forms;

[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<MilestoneModel>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<ContingencyModel>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<WorkOrderModel>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<WOItemModel>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<DocumentInfo>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<DocumentScopeQuery>))]
[assembly: Dependency(typeof(AlnoVik.ServiceManager.Repository.SqliteRepository<MiscellaneousGetServices>))]

namespace AlnoVik.ServiceManager.Repository
{
    /// <summary>
    /// Table access obtained through DependencyService.
    /// </summary>
    public interface IModelRepository<T>
    {
        int saveDataList(List<T> data);
        Task<int> saveDataListAsync(List<T> data);
        /// <summary>
        /// Deletes the matching rows and returns how many there were (-1 on a SQLite error).
        /// </summary>
        Task<int> deleteDataAsync(Expression<Func<T, bool>> predicate);
    }

    /// <summary>
    /// SQLiteTableOperation with list saves and deletes by condition. The table is created
    /// if the database does not have it yet.
    /// </summary>
    public class SqliteRepository<T> : SQLiteTableOperation<T>, IModelRepository<T> where T : new()
    {
        public SqliteRepository()
        {
            AtlasOfflineDB.getInstance().getDatabase().CreateTable<T>();
        }

        public int saveData(T data)
        {
            return insertData(data);
        }

        public Task<int> saveDataAsync(T data)
        {
            return insertDataAsync(data);
        }

        public int saveDataList(List<T> data)
        {
            return insertAllDataAsync(data).Result;
        }

        public Task<int> saveDataListAsync(List<T> data)
        {
            return insertAllDataAsync(data);
        }

        public async Task<int> deleteDataAsync(Expression<Func<T, bool>> predicate)
        {
            var rows = searchFor(predicate);
            if (rows == null)
                return -1;
            return await deleteAllDataAsync(rows) < 0 ? -1 : rows.Count;
        }
    }

    /// <summary>
    /// The sites of the work orders kept offline.
    /// </summary>
    public class SiteRepository : SqliteRepository<SiteModel>
    {
    }
}
