/*
 * Bundles everything returned for one work order in a single reply: milestones, documents,
 * miscellaneous entries, items, project services, activities, contingencies, failure types,
 * services and an error message. WoMilestones_All wraps the milestone list with its PWO_ID and has
 * its own error text.
 */
using System.Collections.Generic;

namespace AlnoVik.MvvM.Models
{
    public class WOAllData
    {

        public WoMilestones_All woMilestones { get; set; }
        /// <summary>
        /// This is a separate value sent in the reply; it is not computed from woDocuments.
        /// </summary>
        public int woDocumentsCount { get; set; } // count
        public List<DocumentPlaceholderModel> woDocuments { get; set; }
        public List<DocumentInfo> woDocumentInfo { get; set; }
        public List<MiscellaneousGet> woMiscellaneous { get; set; }
        public List<WOItemModel> woItems { get; set; }
        public List<ProjectServiceModel> woProjectServices { get; set; }
        public List<ActivityModel> woActivities { get; set; }
        public WOContingenciesRoot woContingencies { get; set; }


        public List<SRFailureTYPESNAME> woFailureTypes { get; set; }
        public List<FailerProjectServices> woFailureProjectService { get; set; }
        public List<GetAllService> woServices { get; set; }
        public string ErrorMessage { get; set; }
    }
    public class WoMilestones_All
    {
        public string PWO_ID { get; set; }
        public List<MilestoneModel> Milestones { get; set; }
        public string ErrorMessage { get; set; }
    }
}
