/*
 * Holds one activity, linked to slip, service and work-order ids, that is stored in SQLite and
 * read back for display. The received date is kept as text and read back as an empty string when
 * unset. Status text and the visibility of the acknowledge and contingency buttons are all
 * computed from IS_CANCELLED and IS_ACK. Properties marked Ignore are left out of the table.
 */
using AlnoVik.Configuration;
using AlnoVik.DependencyServices.DeviceInfo;
using AlnoVik.Resx;
using Newtonsoft.Json;
using System;

namespace AlnoVik.MvvM.Models
{
    public class ActivityModel
    {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int Id { get; set; }
        public int Subco_Project_Services_Slips_ID { get; set; }
        public string Activity_Name { get; set; }
        
        private string _ReceivedDate;
        public string Received_DATE
        {
            set
            {
                _ReceivedDate = value;
            }
            get
            {
                // A null or empty stored date comes back as "", so bindings never see null.
                if (String.IsNullOrEmpty(_ReceivedDate))
                    return "";
                return _ReceivedDate;
            }
        }


        [SQLite.Ignore]
        public string Received_DATE_DT
        {
            get
            {
                

                // Reads the raw backing field, parses it through DeviceInfo and reformats it with
                // the app's configured device date format.
                return DeviceInfo.ConvertToShortDateTime(_ReceivedDate).Value.ToString(AppConfiguration.DeviceDateFormat);
            }
        }

        public string PROJECT_SERVICES_REF { get; set; }
        public string SERVICE_NAME { get; set; }
        public int PROJECT_SERVICES_ID { get; set; }
        public int Project_Services_Slips_ID { get; set; }
        public string Status
        {
            get
            {
                if (IS_CANCELLED == false)
                    return AppResources.Active;
                else
                    return AppResources.Cancelled;
            }
        }

        public bool IS_CANCELLED { get; set; }
        public int IS_ACK { get; set; }
        public int PWO_Id { get; set; }

        [SQLite.Ignore]
        public bool DisplayAckButton
        {
            get
            {
                // Shown only for a cancelled activity not yet acknowledged: IS_CANCELLED true with
                // IS_ACK 0 gives true, while IS_ACK 1 gives false.
                if (IS_CANCELLED == true && IS_ACK == 0)
                    return true;
                return false;
            }
        }

        [SQLite.Ignore]
        public bool DisplayAddContingencyButton
        {
            get
            {
                // This is the inverse of IS_CANCELLED, so contingencies can be added only to
                // active activities.
                if (IS_CANCELLED == false)
                    return true;
                return false;
            }
        }
    }
}
