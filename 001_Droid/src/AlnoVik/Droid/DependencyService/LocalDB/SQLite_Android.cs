using System.IO;
using AlnoVik.DependencyServices.LocalDB;
using AlnoVik.Droid.DependencyService.LocalDB;
using SQLite;

[assembly: Xamarin.Forms.Dependency(typeof(SQLite_Android))]

namespace AlnoVik.Droid.DependencyService.LocalDB
{
    /// <summary>
    /// The local database: one SQLite file in the app's files folder.
    /// </summary>
    public class SQLite_Android : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            return new SQLiteConnection(Path.Combine(Android.App.Application.Context.FilesDir.AbsolutePath, "AlnoVik.db3"));
        }
    }
}
