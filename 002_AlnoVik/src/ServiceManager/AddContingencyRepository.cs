/*
 * Typed repository for AddContingencySyncTable rows; every operation is inherited from
 * SQLiteTableOperation.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;

namespace AlnoVik.ServiceManager
{
    public class AddContingencyRepository : SQLiteTableOperation<AddContingencySyncTable>
    {
    }
}
