/*
 * Represents one work-order milestone both as a SQLite row and as a bindable object for a status
 * picker and a date picker, using MvvmLight's ViewModelBase for change notification. Dates are
 * kept as strings: Actual_Date_DT parses the stored text for the picker and, when set, writes it
 * back in AppConfiguration.ServerDateFormat. The StatusType getter rebuilds the choices NA,
 * Pending and Done and selects the one whose translated name matches the current Status, going
 * through the StatusSelect setter. That setter refuses Done while no actual date is set, clears
 * the date when moving to NA or Pending, and stores the untranslated name as Status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SQLite;
using GalaSoft.MvvmLight;
using AlnoVik.Configuration;
using AlnoVik.DependencyServices.DeviceInfo;
using AlnoVik.Helpers;
using AlnoVik.Resx;
using Xamarin.Forms;

namespace AlnoVik.MvvM.Models
{
    public class MilestoneModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Raw strings as received from or sent to the server; the public getters substitute "" or
        /// "NA" for empty values.
        /// </summary>
        string _Planned_Date, _Actual_Date, _Status, _Comment;
        /// <summary>
        /// The setters write these, but the matching getters compute their results from
        /// DateTime.Now and _Actual_Date.
        /// </summary>
        DateTime? _Maximum_Date, _Actual_Date_DT;
        /// <summary>
        /// Rebuilt on every read of StatusType.
        /// </summary>
        List<PickerDictionary> _StatusType;
        /// <summary>
        /// The picker selection; it changes only through the StatusSelect setter, which may refuse
        /// a value.
        /// </summary>
        PickerDictionary _StatusSelect;
        #endregion Fields

        /// <summary>
        /// Local identifier of the Milestone entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        #region Properties
        /// <summary>
        /// /api/workorders/Subco_SR_WO_Milestone_Id
        /// </summary>
        public int Subco_SR_WO_Milestone_Id { get; set; }

        /// <summary>
        /// /api/workorders/WO_Milestone_Id
        /// </summary>
        public string WO_Milestone_Id { get; set; }

        /// <summary>
        /// /api/workorders/Milestone_Name
        /// </summary>
        public string Milestone_Name { get; set; }

        /// <summary>
        /// /api/workorders/SITE_NAME
        /// </summary>
        public string SITE_NAME { get; set; }

        /// <summary>
        /// /api/workorders/Is_Allowed_To_Ack
        /// </summary>
        public bool Is_Allowed_To_Ack { get; set; }

        public bool Is_Allowed_To_Ack_View { get{ return !Is_Allowed_To_Ack; } }

        /// <summary>
        /// /api/workorders/Is_Allowed_To_Hold
        /// </summary>
        public bool Is_Allowed_To_Hold { get; set; }

        /// <summary>
        /// /api/workorders/Is_Enable
        /// </summary>
        public string Is_Enable { get; set; }

        /// <summary>
        /// /api/workorders/Is_Enable
        /// </summary>
        public bool IsEnable { get { return Is_Enable == "1"; } }
        
        /// <summary>
        /// /api/workorders/Is_Enable
        /// </summary>
        [Ignore]
        public bool VisibleClearButton
        {
            get
            {
                // Hidden once Status is "Done" or when Is_Enable is anything but the string "1";
                // an empty status reads as "NA" and so counts as not done.
                return Status != "Done" && Is_Enable == "1";
            }
        }

        /// <summary>
        /// /api/workorders/Planned_Date
        /// </summary>
        public string Planned_Date { get { return string.IsNullOrEmpty(_Planned_Date) ? "" : _Planned_Date; } set { _Planned_Date = value; } }

        /// <summary>
        /// /api/workorders/Planned_Date_DT
        /// </summary>
        [Ignore]
        public string Planned_Date_DT { get { return DeviceInfo.ConvertToShortDateTime(_Planned_Date).Value.ToString(AppConfiguration.DeviceDateFormat); } }

        /// <summary>
        /// /Maximum_Date
        /// </summary>
        [Ignore]
        public DateTime? Maximum_Date { get { return DateTime.Now; } set{ _Maximum_Date = value; } }

        /// <summary>
        /// /api/workorders/Actual_Date
        /// </summary>
        public string Actual_Date { get { return string.IsNullOrEmpty(_Actual_Date) ? "" : _Actual_Date; } set { _Actual_Date = value; } }

        /// <summary>
        /// /api/workorders/ActualDateDT
        /// </summary>
        [Ignore]
        public DateTime? Actual_Date_DT 
        { 
            get
            {
                // Returns null for an empty stored date; otherwise returns the result of
                // ConvertToShortDateTime.
                return string.IsNullOrEmpty(_Actual_Date) ? (DateTime?)null : DeviceInfo.ConvertToShortDateTime(_Actual_Date);
            }
            set
            {
                _Actual_Date_DT = value;
                // Writes back in server format, so setting the picker updates Actual_Date; null
                // becomes "", which later reads treat as no date.
                _Actual_Date = value.HasValue ? value.Value.ToString(AppConfiguration.ServerDateFormat) : "";
            }
        }

        /// <summary>
        /// /api/workorders/Status
        /// </summary>
        public string Status { get { return string.IsNullOrEmpty(_Status) ? "NA" : _Status; } set { _Status = value; } }

        /// <summary>
        /// /api/workorders/Status_Id
        /// </summary>
        public string Status_Id { get; set; }

        /// <summary>
        /// /api/workorders/Comment
        /// </summary>
        public string Comment 
        { 
            get
            {
                return _Comment;
            }
            set
            {
                _Comment = value;
                // Raised through ViewModelBase, so a bound editor is notified; the constructor's
                // assignment raises it too.
                RaisePropertyChanged(() => Comment);
            }
        }

        /// <summary>
        /// /api/workorders/PWO_Id
        /// </summary>
        public int PWO_Id { get; set; }

        /// <summary>
        /// Status choices of the milestone
        /// </summary>
        [Ignore]
        public List<PickerDictionary> StatusType
        {
            get
            {
                // A new list is built on each read, so the item instances differ between reads.
                _StatusType = GetStatusType();
                // Matches by translated text: Status "Pending" gives the key
                // "MilestonesStatus_Pending", the same key GetStatusType uses; a status other than
                // NA, Pending or Done finds no match.
                string strStatus = TranslationHelper.Translate("MilestonesStatus_" + Status);
                // Assigns through the property, so each read of StatusType runs the StatusSelect
                // setter and raises its event; a null result leaves the current selection in
                // place.
                StatusSelect = _StatusType.Where(w => w.Name == strStatus).FirstOrDefault();
                return _StatusType;
            }
            set
            {
                _StatusType = value;
                RaisePropertyChanged(() => StatusType);
            }
        }

        /// <summary>
        /// /api/workorders/StatusSelect
        /// </summary>
        [Ignore]
        public PickerDictionary StatusSelect
        {
            get
            {
                return _StatusSelect;
            }
            set
            {
                if (value != null)
                {
                    // ID 3 is Done; while no actual date is stored it is refused with an alert,
                    // and both the selection and Status stay unchanged.
                    if (value.ID == 3 && string.IsNullOrEmpty(_Actual_Date))
                    {
                        Application.Current.MainPage.DisplayAlert(AppResources.ATLASMessage, AppResources.Milestones_InvalidActualDate, "OK");
                    } else {
                        
                        // Changing to NA or Pending clears the actual date and notifies the date
                        // picker; re-selecting the current status keeps a date just set or copied.
                        if ((value.ID == 1 || value.ID == 2) && value.NameWithoutTranslation != Status)
                        {
                            // Setting null also sets _Actual_Date to "", so Actual_Date reads
                            // empty afterwards.
                            Actual_Date_DT = null;
                            RaisePropertyChanged(() => Actual_Date_DT);
                        }
                        _StatusSelect = value;
                        // Status receives the untranslated name, so the stored value stays "NA",
                        // "Pending" or "Done" whatever the UI language.
                        Status = value.NameWithoutTranslation;
                    }
                }
                // Raised on every set, including a refused or null value, so a bound picker can
                // re-read the selection that was kept.
                RaisePropertyChanged(() => StatusSelect);
            }
        }

        private List<PickerDictionary> GetStatusType()
        {
            // IDs 1, 2 and 3 are the values the StatusSelect setter tests for NA, Pending and
            // Done; renumbering them changes that logic.
            return new List<PickerDictionary>
            {
                new PickerDictionary {ID = 1, Name = TranslationHelper.Translate("MilestonesStatus_NA"), NameWithoutTranslation = "NA" },
                new PickerDictionary {ID = 2, Name = TranslationHelper.Translate("MilestonesStatus_Pending"), NameWithoutTranslation = "Pending" },
                new PickerDictionary {ID = 3, Name = TranslationHelper.Translate("MilestonesStatus_Done"), NameWithoutTranslation = "Done" }
            };
        }

        #endregion Properties

        /// <summary>
        /// Initialize
        /// </summary>
        public MilestoneModel()
        {
            // Goes through the setter, so Comment starts as empty rather than null and a change
            // notification is raised during construction.
            Comment = string.Empty;
        }
    }
}
