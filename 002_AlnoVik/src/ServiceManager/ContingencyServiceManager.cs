/*
 * A static layer over ContingencyService for work-order contingencies. Each method awaits the
 * matching service call with its arguments unchanged and returns that result. It covers reading,
 * adding, submitting and deleting a work order's contingencies. It also looks up failure types,
 * services and failing activities by country, work order or project service id. No state is kept
 * here, so the calls can come in any order.
 */
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public static class ContingencyServiceManager
    {
        public static async Task<WOContingenciesRoot> ReadAllWOContingency(int PWO_ID)
        {
            return await ContingencyService.ReadWOContingency(PWO_ID);
        }

        /// <summary>
        /// Takes the contingency service id first and the work order id second, and forwards them
        /// in that order. Both are ints, so swapping them still compiles but sends the wrong ids.
        /// </summary>
        public static async Task<string> SubmitContingency(int SR_WO_Contingency_Service_ID , int PWO_ID)
        {
            return await ContingencyService.SubmitContingency(SR_WO_Contingency_Service_ID, PWO_ID);
        }

        public static async Task<string> DeleteContingency(int SR_WO_Contingency_Service_ID, int PWO_ID)
        {
            return await ContingencyService.DeleteContingency(SR_WO_Contingency_Service_ID, PWO_ID);
        }
        
        public static async Task<List<SRFailureTYPESNAME>> ReadFailure_TYPES(int Country_Id)
        {
            return await ContingencyService.ReadFailure_TYPES( Country_Id);
        }

        public static async Task<List<FailerProjectServices>> ReadContingencyFailerProjectServices(int PWO_Id)
        {
            return await ContingencyService.ReadContingencyFailerProjectServices(PWO_Id);
        }

        public static async Task<List<GetAllService>> ReadAllServices(int Country_Id)
        {
            return await ContingencyService.ReadAllServices( Country_Id);
        }

        /// <summary>
        /// The project service id is a string here, as in GetServicesName.
        /// ReadContingencyFailerProjectServices instead takes an int work order id.
        /// </summary>
        public static async Task<List<ActivityServices>> GetFailingActivityService(string ProjectServicesId)
        {
            return await ContingencyService.GetFailingActivityService(ProjectServicesId);
        }

        public static async Task<ServicesRef> GetServicesName(string ProjectServicesId)
        {
            return await ContingencyService.GetServicesName(ProjectServicesId);
        }

        /// <summary>
        /// Every value travels as a string, including the quantity, failure date and work order id.
        /// None of them is parsed or checked in this method.
        /// </summary>
        public static async Task<string> AddWOContingency(string CREATOR_EMAIL, string Project_Service_ID, string Project_Service_Slip_ID, string Failure_Date,
             string Requested_additional_service, string QTY, string Subco_comment, string Failure_Type,string PWO_ID)
        {
            return await ContingencyService.AddWOContingency( CREATOR_EMAIL,  Project_Service_ID,  Project_Service_Slip_ID,  Failure_Date,
                 Requested_additional_service,  QTY,  Subco_comment,  Failure_Type, PWO_ID);
        }
    }
}
