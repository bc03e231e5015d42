/*
 * Sends locally stored log entries (user, device, exception message, stack trace, date) to the
 * server and removes each one the server accepted. SyncNow() reads every row and hands them to the
 * list overload, or reports zero when there are none. The list overload sends rows one at a time
 * and reports the count under "LoggerSync". The work-order overload and CancelSync throw
 * NotSupportedException.
 */
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.Enums;
using AlnoVik.Interfaces;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.Sync.SyncServices
{
    public class SyncLogger : IOfflineDataSync<LoggerTable>
    {
        private readonly LoggerRepository _LoggerRepository = new LoggerRepository();
        public Task SyncNow(int PWO_ID, string PWO_Ref)
        {
            throw new NotSupportedException();
        }
        public async Task SyncNow()
        {
            // Every stored row is sent, with no per-work-order filter.
            var data = _LoggerRepository.GetAll();
            if (data.Count > 0)
            {
                await SyncNow(data);
            }
            else //zero maintenance clean
            {
                SyncFinished(0);
            }

        }
        public async Task SyncNow(List<LoggerTable> data)
        {
            try
            {
                // Counts only rows sent and deleted, so a run where 3 of 5 sends succeed reports
                // 3.
                var syncedCount = 0;
                foreach (var item in data)
                {
                    var sent = await LoggerServiceManager.Log(new LogInfo()
                    {
                        UserID = item.UserID,
                        DeviceInfo = item.DeviceInfo,
                        ExceptionMessage = item.ExceptionMessage,
                        StackTrace = item.StackTrace,
                        Date = item.Date
                    });
                    // The row is deleted only after the server accepted it, so a failed send keeps
                    // it for the next attempt.
                    if (!sent)
                        continue;
                    await _LoggerRepository.deleteDataAsync(item);
                    syncedCount++;
                }
                SyncFinished(syncedCount);
            }
            catch(Exception ex)
            {
                
            }
        }

        public void SyncFinished()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Notifies under the fixed key "LoggerSync" rather than a work order reference.
        /// </summary>
        public void SyncFinished(int syncedCount)
        {
            SyncLogBase.Notify("LoggerSync", syncedCount);
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cancelling per work order is not supported for log entries.
        /// </summary>
        public Task CancelSync(WorkOrderModel CurrentWorkOrder)
        {
            throw new NotSupportedException();
        }
    }
}
