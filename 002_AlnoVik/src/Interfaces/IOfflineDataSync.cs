using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AlnoVik.MvvM.Models;

namespace AlnoVik.Interfaces
{
    /// <summary>
    /// A sender of one kind of queued offline change (T is its queue row).
    /// </summary>
    public interface IOfflineDataSync<T> : IDisposable
    {
        Task SyncNow(int PWO_ID, string PWO_Ref);
        Task SyncNow(List<T> data);
        void SyncFinished(int syncedCount);
        Task CancelSync(WorkOrderModel CurrentWorkOrder);
    }
}
