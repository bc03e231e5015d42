using AlnoVik.DL.SQLite;
using AlnoVik.MvvM.Models;

namespace AlnoVik.ServiceManager
{
    /// <summary>
    /// Table access for stored site information records.
    /// </summary>
    public class SiteInfoRepository : SQLiteTableOperation<SiteInfoModel>
    {
    }
}
