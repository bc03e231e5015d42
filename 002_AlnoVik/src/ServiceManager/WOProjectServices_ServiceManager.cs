/*
 * Forwards work order service calls to WOProjectServices_Service: reading a work order's project
 * services and their activities by PWO_Id, and acknowledging one activity slip.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public class WOProjectServices_ServiceManager
    {
        public async static Task<List<ProjectServiceModel>> ReadWorkOrderProjectServices(int PWO_Id)
        {
            return await WOProjectServices_Service.ReadWorkOrderProjectServices(PWO_Id);
        }
        public async static Task<List<ActivityModel>> ReadWorkOrderProjectServiceActivities(int PWO_Id)
        {
            return await WOProjectServices_Service.ReadWorkOrderProjectServiceActivities(PWO_Id);
        }
        /// <summary>
        /// Both the slip id and the work order id are passed on, and the reply is the service's
        /// string as received.
        /// </summary>
        public async static Task<string> AckActivity(int Subco_Project_Services_Slips_ID, int woId)
        {
            return await WOProjectServices_Service.AckActivity(Subco_Project_Services_Slips_ID, woId);
        }
    }
}
