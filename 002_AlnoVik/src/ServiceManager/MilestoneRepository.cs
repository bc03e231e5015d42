/*
 * Typed repository for MilestoneModel rows; every operation is inherited from
 * SQLiteTableOperation.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.MvvM.Models;

namespace AlnoVik.ServiceManager
{
    public class MilestoneRepository : SQLiteTableOperation<MilestoneModel>
    {
    }
}
