using SQLite;

namespace AlnoVik.DependencyServices.LocalDB
{
    /// <summary>
    /// Implemented per platform: the one connection to the local database file.
    /// </summary>
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
    }
}
