/*
 * Typed repository for DocumentInfo models; every operation is inherited from
 * SQLiteTableOperation.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.MvvM.Models;

namespace AlnoVik.ServiceManager
{
    public class DocumentInfoRepository : SQLiteTableOperation<DocumentInfo>
    {

    }
}
