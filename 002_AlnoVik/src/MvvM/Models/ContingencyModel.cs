/*
 * Holds one contingency row, stored in SQLite under an auto-increment local Id, and derives
 * display values from its raw fields. Failure_date is kept as a string and reads as "" when unset.
 * Failure_dateLoad parses that string through DeviceInfo.ConvertToShortDateTime, formats it with
 * AppConfiguration.DeviceDateFormat, and gives null when the string is empty. Status_Display
 * builds its translation key by prefixing the raw status with "ContingencyStatus_".
 * WO_Contingency_Services_ID is built on each read from three other properties.
 */
using System;
using SQLite;
using AlnoVik.Configuration;
using AlnoVik.DependencyServices.DeviceInfo;
using AlnoVik.Helpers;

namespace AlnoVik.MvvM.Models
{
    public class ContingencyModel
    {
        /// <summary>
        /// Backing value for Id; SQLite fills it on insert because of AutoIncrement.
        /// </summary>
        int _Id;
        /// <summary>
        /// Also read directly by the WO_Contingency_Services_ID getter as the first part of its
        /// composed value.
        /// </summary>
        int _SR_WO_Contingency_Services_ID;
        /// <summary>
        /// Raw failure date as received; Failure_date and Failure_dateLoad both treat null and
        /// empty alike.
        /// </summary>
        string _Failure_date;
        /// <summary>
        /// Raw status code; Status_Display prefixes it to form a key, e.g. "Open" becomes
        /// "ContingencyStatus_Open".
        /// </summary>
        string _Status;
        /// <summary>
        /// Stores the value assigned to WO_Contingency_Services_ID; reads of that property are
        /// composed from other fields instead.
        /// </summary>
        string _WO_Contingency_Services_ID;
        /// <summary>
        /// Local identifier of the Contingency entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int Id { get{ return ((_Id == 0) ? 0 : _Id); } set { _Id = value; } }

        /// <summary>
        /// /api/contingencies/PWO_ID
        /// </summary>
        public int PWO_ID { get; set; }

        /// <summary>
        /// /api/contingencies/SR_WO_Contingency_Services_ID
        /// </summary>
        public int SR_WO_Contingency_Services_ID { get{return _SR_WO_Contingency_Services_ID;} set { _SR_WO_Contingency_Services_ID = value; } }

        /// <summary>
        /// /api/contingencies/Failing_Service_Reference
        /// </summary>
        public string Failing_Service_Reference { get; set; }

        /// <summary>
        /// /api/contingencies/Failure_Type
        /// </summary>
        public string Failure_Type { get; set; }

        /// <summary>
        /// /api/contingencies/Failure_date
        /// </summary>
        public string Failure_date { get{ return ((string.IsNullOrEmpty(_Failure_date)) ? "" : _Failure_date); } set { _Failure_date = value; } }



        /// <summary>
        /// /Failure_date load
        /// </summary>
        public string Failure_dateLoad { get { return ((string.IsNullOrEmpty(_Failure_date)) ? null : DeviceInfo.ConvertToShortDateTime(_Failure_date).Value.ToString(AppConfiguration.DeviceDateFormat)); } }



        /// <summary>
        /// /api/contingencies/Status
        /// </summary>
        public string Status { get{return _Status;} set { _Status = value; } }

        /// <summary>
        /// Translated status
        /// </summary>
        public string Status_Display { get { return TranslationHelper.Translate("ContingencyStatus_" + _Status); } }

        /// <summary>
        /// /api/contingencies/Requested_service
        /// </summary>
        public string Requested_service { get; set; }

        /// <summary>
        /// /api/contingencies/Failing_Service_Name
        /// </summary>
        public string Failing_Service_Name { get; set; }

        /// <summary>
        /// /api/contingencies/QTY
        /// </summary>
        public int QTY { get; set; }

        /// <summary>
        /// /api/contingencies/Nokia_Comment
        /// </summary>
        public string Nokia_Comment { get; set; }

        /// <summary>
        /// /api/contingencies/Subco_Comment
        /// </summary>
        public string Subco_Comment { get; set; }

        /// <summary>
        /// /api/contingencies/ContingencyStatus
        /// </summary>
        public bool ContingencyStatus { get; set; }

        /// <summary>
        /// /api/contingencies/WO_Contingency_Services_ID
        /// </summary>
        public string WO_Contingency_Services_ID 
        { 
            // Composed on every read, so it always reflects the current values of its three
            // sources.
            get{
                // Example: SR_WO_Contingency_Services_ID 12, ContingencyID 7 and Status "Open"
                // give "12,7,Open"; a null Status gives "12,7," because concatenating null adds
                // nothing.
                return _SR_WO_Contingency_Services_ID.ToString() + "," + Convert.ToString(ContingencyID) + "," + Status;
            } 
            set {
            _WO_Contingency_Services_ID = value; 
            } 
        }

        /// <summary>
        /// /api/contingencies/ContingencyID
        /// </summary>
        public int ContingencyID { get; set; }

    }
}
