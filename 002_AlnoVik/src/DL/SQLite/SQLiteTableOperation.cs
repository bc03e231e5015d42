/*
 * Generic data access for one row type over the shared SQLite connection, which each instance
 * takes from AtlasOfflineDB when constructed. The Async methods run the synchronous work on the
 * thread pool through Task.Run. The row and list operations and the queries lock the static
 * locker. Failures come back as values, not exceptions: row and list writes return -1 on
 * SQLiteException and searchFor returns null on any exception, so callers must check results.
 */
using AlnoVik.DL.SQLite.Connection;
using AlnoVik.DL.SQLite.interfaces;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace AlnoVik.DL.SQLite
{
    public class SQLiteTableOperation<T> : ISQLiteTableOperation<T> where T : new()
    {
        public SQLiteTableOperation()
        {
            var offlineDb = AtlasOfflineDB.getInstance();
            this.database = offlineDb.getDatabase();
        }
        /// <summary>
        /// Returns the rowid SQLite gave the new row when Insert reports a row written, 0 when it
        /// reports none, and -1 on SQLiteException. Inserting a duplicate caller-supplied primary
        /// key, for instance, fails the constraint and returns -1.
        /// </summary>
        public int insertData(T data)
        {
            try
            {
                lock (locker)
                {
                    if (database.Insert(data) > 0)
                    {
                        return database.ExecuteScalar<int>("SELECT last_insert_rowid();");
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
            catch (SQLiteException ex)
            {
                return -1;
            }

        }
        /// <summary>
        /// The connection's lock, so instances of every T share it, and an insert on one table
        /// cannot run between another table's insert and its last_insert_rowid.
        /// </summary>
        static object locker = AtlasOfflineDB.Locker;
        public Task<int> insertDataAsync(T data)
        {
            return Task.Run<int>(() =>
            {
                return insertData(data);
            });
        }
        public Task<int> insertAllDataAsync(List<T> data)
        {
            return Task.Run<int>(() =>
            {
                try
                {
                    lock (locker)
                    {
                        // The true argument runs the whole list in one transaction, so a failing
                        // row rolls back the rows before it and the result is -1, not a partial
                        // count.
                        return database.InsertAll(data, true);
                    }
                }
                catch (SQLiteException ex)
                {
                    return -1;
                }

            });
        }
        public Task<int> deleteDataAsync(T data)
        {
            return Task.Run<int>(() =>
            {
                try
                {
                    lock (locker)
                    {
                        if (data == null)
                        {
                            return 0;
                        }
                        return database.Delete(data);
                    }
                }
                catch (SQLiteException ex)
                {
                    return -1;
                }

            });
        }
        public Task<int> deleteAllDataAsync(List<T> data)
        {
            return Task.Run<int>(() =>
            {
                try
                {
                    lock (locker)
                    {
                        // Each Delete runs on its own, outside a transaction: if one item throws,
                        // the items before it stay deleted and the result is -1. Success returns 1
                        // whatever the list length, including an empty list.
                        foreach (var item in data)
                        {
                            database.Delete(item);

                        }
                        return 1;
                    }
                }
                catch (SQLiteException ex)
                {
                    return -1;
                }

            });
        }
        public Task<int> editDataAsync(T data)
        {
            return Task.Run<int>(() =>
            {
                try
                {
                    lock (locker)
                    {
                        return database.Update(data);
                    }
                }
                catch (SQLiteException ex)
                {
                    return -1;
                }

            });
        }
        /// <summary>
        /// Any exception here, not only SQLiteException, gives null rather than an empty list, so
        /// callers need a null check before using the result.
        /// </summary>
        public List<T> searchFor(Expression<Func<T, bool>> expression)
        {
            lock (locker)
            {
                try
                {
                    return database.Table<T>().Where(expression).ToList();
                }
                catch (Exception ex)
                {
                    return null;
                }
            }
        }


        private global::SQLite.SQLiteConnection database;


        public List<T> GetAll()
        {
            lock (locker)
            {
                return (from a in database.Table<T>() select a).ToList();
            }
        }


        public void DeleteAll()
        {
            // The SQL takes the table name from T's class name, so it reaches the right table only
            // while T maps to a table of that same name.
            database.Execute("DELETE FROM " + typeof(T).Name);
        }


        public T GetFirstOrDefault()
        {

            // Returns default(T), which is null for a class, when the table is empty;
            // AppSetting.WebApiURL then falls back through its catch.
            return database.Table<T>().FirstOrDefault();

        }


        public void Dispose()
        {
        }
    }
}
