/*
 * Groups the milestones of one work order under its PWO_ID, which is held here as a string.
 */
using System.Collections.Generic;

namespace AlnoVik.MvvM.Models
{
    public class WorkOrderMilestoneModel
    {
        /// <summary>
        /// /api/workorders/PWO_ID
        /// </summary>
        public string PWO_ID { get; set; }

        /// <summary>
        /// /api/workorders/Milestones
        /// </summary>
        public List<MilestoneModel> Milestones { get; set; }
    }
}
