/*
 * A static pass-through to MilestonesService for a work order's milestones. It reads them and
 * their hold records, acknowledges one or all, submits all, and changes one milestone's date,
 * status and comment. Each method awaits the service and returns its result unchanged.
 */
using AlnoVik.DTO;
using AlnoVik.MvvM.Models;
using AlnoVik.SAL;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlnoVik.ServiceManager
{
    public static class MilestonesServiceManager
    {
        public static async Task<List<MilestoneModel>> ReadWorkOrderMilestones(int PWO_Id)
        {
            return await MilestonesService.ReadWorkOrderMilestones(PWO_Id);
        }
        public static async Task<string> AckMilestone(int subco_wo_milestone_id, int PWO_Id)
        {
            return await MilestonesService.AckMilestone(subco_wo_milestone_id, PWO_Id);
        }
        public static async Task<string> AckAllMilestones(int PWO_Id)
        {
            return await MilestonesService.AckAllMilestones(PWO_Id);
        }
        public static async Task<string> SubmitAllMilestones(int PWO_Id)
        {
            return await MilestonesService.SubmitAllMilestones(PWO_Id);
        }

        public static async Task<List<MilestoneHoldModel>> ReadWOMilestoneHold(int SR_WO_Milestone_Id)
        {
            return await MilestonesService.ReadWOMilestoneHold(SR_WO_Milestone_Id);
        }

        /// <summary>
        /// SyncMilestones uses this to replay offline edits. Empty strings are sent for whichever
        /// of the date, status or comment an edit did not touch.
        /// </summary>
        public static async Task<string> ChangeMilestoneData(int subco_sr_wo_milestone_id, string actual_date, string Status_Id, string comment, int PWO_Id)
        {
            return await MilestonesService.ChangeMilestoneData(subco_sr_wo_milestone_id, actual_date, Status_Id, comment, PWO_Id);
        }

        /// <summary>
        /// Takes no arguments, so what it submits is decided inside the service.
        /// </summary>
        public static async Task<string> TechViewSubmitMilestone()
        {
            return await MilestonesService.TechViewSubmitMilestone();
        }
    }
}
