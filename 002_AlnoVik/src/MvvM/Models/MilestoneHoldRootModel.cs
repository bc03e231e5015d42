/*
 * Groups the hold records returned for one work-order milestone under its WO_Milestone_Id.
 */
using System.Collections.Generic;

namespace AlnoVik.MvvM.Models
{
    public class MilestoneHoldRootModel
    {
        public string WO_Milestone_Id { get; set; }

        /// <summary>
        /// /api/projectmilestone/MilestonesHold
        /// </summary>
        public List<MilestoneHoldModel> MilestonesHold { get; set; }
    }
}
