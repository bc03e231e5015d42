/*
 * Describes one hold or date-change record on a work-order milestone, with helpers that localise
 * the reason type and shorten the change date. Reason_Type_Display tests Reason_Code for "All"
 * first, then searches Reason_Type for fixed English phrases and returns "" when none match.
 * Change_Date returns "" for a null or empty stored value and otherwise passes it through
 * DeviceInfo.ConvertToShortDate.
 */
using System;
using System.Linq;
using AlnoVik.DependencyServices.DeviceInfo;
using AlnoVik.Resx;

namespace AlnoVik.MvvM.Models
{
    public class MilestoneHoldModel
    {
        #region Fields
        string _Change_Date;
        #endregion

        /// <summary>
        /// Wo Milestone Id of entity
        /// </summary>
        /// <value></value>
        public string WO_Milestone_Id { get; set; }

        public string Reason_Type { get; set; }
        public string Reason_Type_Display
        {
            get
            {
                // Tested first, so "All" takes precedence over any Reason_Type text.
                if (Reason_Code == "All")
                    return AppResources.ReasonType_All;
                // Reason_Type must be non-null from here on, because Contains throws on null.
                if (Reason_Type.Contains("Canceled"))
                    return AppResources.ReasonType_HoldCancelled;
                if (Reason_Type.Contains("Planned Date"))
                    return AppResources.ReasonType_ChangePlannedDate;
                if (Reason_Type.Contains("Actual Date"))
                    return AppResources.ReasonType_DelayActualDate;
                return "";
            }
        }
    
        public string Reason_Code { get; set; }
        public string Change_Date { get{ return (_Change_Date == null) ? "" : ((string.IsNullOrEmpty(_Change_Date)) ? "" : DeviceInfo.ConvertToShortDate(_Change_Date)); } set { _Change_Date = value; } }
        public string Change_Time { get; set; }
        public string Old_Value { get; set; }
        public string New_Value { get; set; }
        public string Reason_Description { get; set; }
    }
}
