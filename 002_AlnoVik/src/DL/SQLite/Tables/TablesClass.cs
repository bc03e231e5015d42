/*
 * Row types that sqlite-net maps to tables in the local store, with attributes setting each key.
 * Most use an AutoIncrement integer key that SQLite fills on insert, while CurrentUserTable, xName
 * and DocumentPlaceholderTable take their keys from the caller. No column declares a foreign key,
 * so any link between rows depends on the code that writes them. WOSyncLog also serves display:
 * its [Ignore] properties are computed on each read from the stored sync flags and times.
 */
using AlnoVik.Enums;
using GalaSoft.MvvmLight;
using SQLite;
using System;

namespace AlnoVik.DL.SQLite.Tables
{
    public class WorkOrderDocument
    {
        /// <summary>
        /// AutoIncrement leaves the ID to SQLite. An integer primary key is the rowid, so the value
        /// insertData returns is this row's new ID.
        /// </summary>
        [PrimaryKey,AutoIncrement]
        public int ID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int TotalBytes { get; set; }
        public bool InProgress { get; set; }
        public double CurrentProgress { get; set; }
        public int PWO_Id { get; set; }
        public DateTime Saved_Time { get; set; }
    }
    public class CurrentUserTable
    {
        /// <summary>
        /// Not AutoIncrement: the caller supplies UserId, so inserting a second row with the same
        /// UserId fails the key constraint and insertData returns -1. A stored user must be changed
        /// with editDataAsync instead.
        /// </summary>
        [PrimaryKey]
        public int UserId { get; set; }
        public string UserName { get; set; }
        public string CountryId { get; set; }
        public string CompanyId { get; set; }
        public string BranchId { get; set; }
        public string Token { get; set; }
        public DateTime Saved_Time { get; set; }
        public string Password { get; set; }
        public bool RememberMe { get; set; }
        public string CompanyName { get; set; }
        public string Email { get; set; }
        public int CompanyContactId { get; set; }
    }
    public class xName
    {
        /// <summary>
        /// Like CurrentUserTable, Id is supplied by the caller, so a repeated Id fails on insert
        /// instead of adding a row.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
    }
    public class DocumentPlaceholderTable
    {
        /// <summary>
        /// The server's document id, kept as given on insert.
        /// </summary>
        [PrimaryKey]
        public int SrDocumentId { get; set; }
        public int SR_Document_Version_ID { get; set; }
        public int UserId { get; set; }
        public int Sr_Doc_Subco_Id { get; set; }
        public int CompanyId { get; set; }
    }
    public class DocumentAcknowldgeModel
    {
        /// <summary>
        /// Only the generated ID is unique, so the same SrDocumentId, UserId and Pwo_id can be
        /// stored in more than one row.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int SrDocumentId { get; set; }
        public int UserId { get; set; }
        public int Sr_Doc_Subco_Id { get; set; }
        public int CompanyId { get; set; }
        public int Pwo_id { get; set; }
    }
    public class DocumentSubmit_Table
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int SR_Document_Version_ID { get; set; }
        public int DocumentPlaceholderModel_Id { get; set; }
        public int PWO_ID { get; set; }
    }
    public class DocumentUpload_Sync
    {
        [PrimaryKey, AutoIncrement]
        public int DocumentUploadID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int TotalBytes { get; set; }
        public bool InProgress { get; set; }
        public double CurrentProgress { get; set; }
        public int wo_id { get; set; }
        public int sr_doc_id { get; set; }
        public int sr_doc_def_id { get; set; }
        public int version { get; set; }
        public int Scope { get; set; }
        public string edition { get; set; }
        public string description { get; set; }
        public string document_name { get; set; }
        public string document_link { get; set; }
        public bool is_link { get; set; }
        public DateTime Saved_Time { get; set; }
        public int DocumentPlaceholderModel_Id { get; set; }
        /// <summary>
        /// sqlite-net stores a byte array as a BLOB in the row itself, so each queued row carries
        /// the whole file content in the database next to FilePath.
        /// </summary>
        public byte[] FileBytes { get; set; }
    }
    public class WOContingencyServiceTable
    {
        [PrimaryKey, AutoIncrement]
        public int SR_WO_Contingency_Services_ID { get; set; }
        public string Failure_date { get; set; }
        public string Status { get; set; }
        public string Requested_service { get; set; }
        public string Failing_Service_Reference { get; set; }
        public string QTY { get; set; }
        public string Nokia_Comment { get; set; }
        public string Subco_comment { get; set; }
        public bool ContingencyStatus { get; set; }
    }
    public class AddMiscellaneousSyncTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string pWoId { get; set; }
        public string sRDocName { get; set; }
        public int sRDocScopeId { get; set; }
        public int sRDocCategoryId { get; set; }
        public int Owner { get; set; }
        public int languageId { get; set; }
        public int lastUpdateId { get; set; }
        public DateTime lastUpdateDate { get; set; }
        public int creatorId { get; set; }
        public int groupId { get; set; }
        public int companyId { get; set; }
        public int accessGroup { get; set; }
        public bool isMiscellaneous { get; set; }
        public bool SavedOffline { get; set; }        
    }
    public class MilestonesOfflineTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int Subco_WO_Milestone_Id { get; set; }
        public string Action { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public string CurrentStatus { get; set; }
        public int PWO_Id { get; set; }
    }
    public class MiscellaneousOfflineTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int PWO_Id { get; set; }
        public string SR_Doc_Type_Name { get; set; }
        public string SR_Doc_Type_Id { get; set; }
        public string SR_Doc_Category_Name { get; set; }
        public string SR_Doc_Category_Id { get; set; }
    }
    public class LoggerTable
    {
        [PrimaryKey, AutoIncrement]
        public int LoggerID { get; set; }
        public int UserID { get; set; }
        public string DeviceInfo { get; set; }
        public string ExceptionMessage { get; set; }
        public string StackTrace { get; set; }
        public DateTime Date { get; set; }
    }
    public class DocumentDwonloadTable
    {
        [PrimaryKey, AutoIncrement]
        public int DocumentDwonloadID { get; set; }
        public int SR_Document_Id { get; set; }
        public int SR_Document_Version_ID { get; set; }
        public int version { get; set; }
        public string Document_Name { get; set; }
        public string FilePath { get; set; }
        public double FileSize { get ; set; }
        public int AttachmentOfflineID { get; set; }
    }
    public class SaveAttachmentOfflineTable
    {
        [PrimaryKey,AutoIncrement]
        public int AttachmentOfflineID { get; set; }
        public string FilePath { get; set; }
        public int SR_Document_Version_ID { get; set; }
        public int PWO_ID { get; set; }
        public string WO_Ref { get; set; }
    }
    public class AddContingencySyncTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public string CREATOR_EMAIL { get; set; }
        public string Project_Service_ID { get; set; }
        public string Project_Service_Slip_ID { get; set; }
        public string Failure_Date { get; set; }
        public string Requested_additional_service { get; set; }
        public double QTY { get; set; }
        public string Subco_comment { get; set; }
        public string Failure_Type { get; set; }
        public string PWO_ID { get; set; }
        public string PWO_Ref { get; set; }
        public int ContingencyID { get; set; }
        public int LoginId { get; set; }
    }
    public class DeleteContingencySyncTable
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int SR_WO_Contingency_ID { get; set; }
        public int PWO_Id { get; set; }
        public int LoginId { get; set; }        
    }
    /// <summary>
    /// AppSetting reads only the first row the table returns, so any later rows have no effect on
    /// its settings.
    /// </summary>
    public class ProfileSetting
    {
        [PrimaryKey,AutoIncrement]
        public int ID { get; set; }
        public int MaxOfflineWoSize { get; set; }
        public int MaxUploadDocumentSize { get; set; }
        /// <summary>
        /// sqlite-net stores an enum column as its integer value unless told otherwise, so
        /// renumbering DataStorage would change what rows already stored mean.
        /// </summary>
        public DataStorage DataStorage { get; set; }
        /// <summary>
        /// A null or empty value sends AppSetting.WebApiURL to Server.Production.
        /// </summary>
        public string WebApiLink { get; set; }
        public int Version { get; set; }
    }
    /// <summary>
    /// Derives from MvvmLight's ViewModelBase, yet none of its setters raise PropertyChanged, so a
    /// bound view is not notified when these values change.
    /// </summary>
    public class WOSyncLog: ViewModelBase
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int PWO_Id { get; set; }
        public string PWO_Ref { get; set; }
        public ePWOActions CurrentAction { get; set; }
        public DateTime? Start_Sync { get; set; }
        public DateTime? End_Sync { get; set; }
        public bool IsFinished { get; set; }
        public bool IsStarted { get; set; }
        public bool IsFinishedWithErrors { get; set; }
        /// <summary>
        /// [Ignore] keeps this computed text out of the table's columns; it is rebuilt from
        /// Start_Sync on each read.
        /// </summary>
        [Ignore]
        
        public string StartDate
        {
            get
            {
                // An unset start time shows as an empty string instead of a date.
                if (Start_Sync == null)
                {
                    return "";
                }
                
                    // Written in the server date format, which ConvertToShortDate parses.
                    return DependencyServices.DeviceInfo.DeviceInfo.ConvertToShortDate(Start_Sync.Value.ToString(Configuration.AppConfiguration.ServerDateFormat));
                
            }
        }
        [Ignore]
        public string EndDate
        {
            get
            {
                if (End_Sync == null)
                {
                    return "";
                }
                // The round trip drops the time of day: the value is written with the server
                // format, parsed back with the same format, and rewritten in the device's short
                // date format. Both steps use the current culture, whose date separator replaces
                // '/' on both sides, so the parse still matches.
                return DependencyServices.DeviceInfo.DeviceInfo.ConvertToShortDate(End_Sync.Value.ToString(Configuration.AppConfiguration.ServerDateFormat));
            }
        }
        [Ignore]
        public string SyncStatus
        {
            get
            {
                // Checks run from outer to inner. A log not yet started shows WaitingForConnection
                // whatever its other flags say, and IsFinishedWithErrors counts only when
                // IsStarted and IsFinished are both true. With IsStarted true, IsFinished true and
                // IsFinishedWithErrors false, the result is SyncFinished.
                if (IsStarted)
                {
                    if (IsFinished)
                    {
                        if (IsFinishedWithErrors)
                        {
                            return Resx.AppResources.SyncFinished_WithFailures;
                        }
                        else
                        {
                            return Resx.AppResources.SyncFinished;
                        }
                    }
                    else
                    {
                        return Resx.AppResources.Syncing;
                    }
                }
                else
                {
                    return Resx.AppResources.WaitingForConnection;
                }
            }
        }
        [Ignore]
        public string StatusColor
        {
            get
            {
                // Maps back from the localized status text, so it tells the four states apart only
                // while their resource strings differ; for example, SyncFinished gives "Green".
                if(SyncStatus==Resx.AppResources.WaitingForConnection)
                {
                    return "#E69434";
                }
                if (SyncStatus == Resx.AppResources.Syncing)
                {
                    return "Silver";
                }
                if (SyncStatus == Resx.AppResources.SyncFinished_WithFailures)
                {
                    return "Red";
                }
                if (SyncStatus == Resx.AppResources.SyncFinished)
                {
                    return "Green";
                }
                if (SyncStatus == Resx.AppResources.WaitingForConnection)
                {
                    return "#E69434";
                }
                return "Black";
            }
        }
        /// <summary>
        /// Text form of the enum name for display; CurrentAction holds the value itself.
        /// </summary>
        public string StrCurrentAction { get { return CurrentAction.ToString(); } }
    }
    /// <summary>
    /// Only the generated ID is unique, so several results can be stored for the same PWO_Id and
    /// Action.
    /// </summary>
    public class WOSyncLogDetails
    {
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
        public int PWO_Id { get; set; }
        public ePWOActions Action { get; set; }
        public string StrAction { get { return Action.ToString(); } }
        public string SyncResult { get; set; }       
    }

}
