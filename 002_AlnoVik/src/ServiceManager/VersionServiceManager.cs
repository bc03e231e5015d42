/*
 * Fetches the current version for an OS through VersionService, offering a blocking call and an
 * awaited async call that return the same result type.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class VersionServiceManager
    {
        public static CurrentVersionResult GetCurrentVersion(string OS)
        {
           return VersionService.GetCurrentVersion(OS);
        }

        public async static Task<CurrentVersionResult> GetCurrentVersionAsync(string OS)
        {
            return await VersionService.GetCurrentVersionAsync(OS);
        }
    }
}
