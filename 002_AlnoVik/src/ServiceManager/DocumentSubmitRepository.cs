/*
 * Typed repository for DocumentSubmit_Table rows; every operation is inherited from
 * SQLiteTableOperation.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;

namespace AlnoVik.ServiceManager
{
    public class DocumentSubmitRepository : SQLiteTableOperation<DocumentSubmit_Table>
    {
    }
}
