/*
 * Typed row access that SQLiteTableOperation<T> implements; DeleteAll, GetFirstOrDefault and
 * deleteAllDataAsync exist only on the class, so code typed to the interface cannot call them.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AlnoVik.DL.SQLite.interfaces
{
    public interface ISQLiteTableOperation<T>:IDisposable
    {
        int insertData(T data);
        Task<int> insertDataAsync(T data);
        Task<int> insertAllDataAsync(List<T> data);
        Task<int> deleteDataAsync(T data);
        Task<int> editDataAsync(T data);
        List<T> searchFor(Expression<Func<T, bool>> expression);
        List<T> GetAll();

    }
}
