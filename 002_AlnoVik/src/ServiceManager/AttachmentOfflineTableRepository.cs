/*
 * Typed repository for SaveAttachmentOfflineTable rows; every operation is inherited from
 * SQLiteTableOperation.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;

namespace AlnoVik.ServiceManager
{
    public class AttachmentOfflineTableRepository : SQLiteTableOperation<SaveAttachmentOfflineTable>
    {
    }
}
