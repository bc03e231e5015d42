/*
 * Reports whether the API answers by awaiting ValidationService.IsAPIAlive and returning its
 * result.
 */
using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class ValidationServiceManager
    {
        public async static Task<bool> IsAPIAlive()
        {
            return await ValidationService.IsAPIAlive();
        }
    }
}
