/*
 * Typed repository for WorkOrderModel rows that adds an async bulk insert, passing the whole list
 * to the inherited insertAllDataAsync and returning its int result.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.MvvM.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class WorkOrderRepository : SQLiteTableOperation<WorkOrderModel>
    {
        public async Task<int> insertAllWorkOrdersAsync(List<WorkOrderModel> data)
        {
            return await insertAllDataAsync(data);
        }
    }
}
