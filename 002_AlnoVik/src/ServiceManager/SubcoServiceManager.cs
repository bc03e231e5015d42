/*
 * Forwards work order id checks to SubcoService: whether the technician may act on the work order
 * and whether they are assigned to it.
 */
using AlnoVik.SAL;
using System;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class SubcoServiceManager
    {
        public async static Task<bool> CanTechDoAction(int PWO_Id)
        {
            return await SubcoService.CanTechDoAction(PWO_Id);
        }
        public async static Task<bool> IsTechAssignedToWorkOrder(int PWO_Id)
        {
            return await SubcoService.IsTechAssignedToWorkOrder(PWO_Id);
        }
    }
}
