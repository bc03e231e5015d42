/*
 * Forwards a log entry to LoggerService, either as a raw exception or as a prepared LogInfo, and
 * returns the boolean the service reports.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class LoggerServiceManager
    {
        public static async Task<bool> Log(Exception ex)
        {
            return await LoggerService.Log(ex);
        }

        public static async Task<bool> Log(LogInfo logInfo)
        {
            return await LoggerService.Log(logInfo);
        }
    }
}
