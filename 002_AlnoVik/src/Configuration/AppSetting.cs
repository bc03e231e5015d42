/*
 * Reads runtime settings from the first ProfileSetting row in the local SQLite store, building a
 * new repository on every access so each read sees the current row. WebApiURL falls back to
 * Server.Production when there is no row, the link is empty, or the read fails. The size and
 * storage properties have no such fallback. CurrentHelpAction is plain static state that callers
 * set and read.
 */
using AlnoVik.ServiceManager;
using System;
using AlnoVik.Enums;

namespace AlnoVik.Configuration
{
    public class AppSetting
    {
        public static string WebApiURL
        {
            get
            {

                try
                {
                    ProfileSettingRepository repository = new ProfileSettingRepository();
                    // An empty ProfileSetting table makes GetFirstOrDefault return null, so
                    // reading WebApiLink throws and the catch returns Server.Production; a stored
                    // row whose link is null or "" takes the same fallback here.
                    if (repository == null|| repository.GetFirstOrDefault().WebApiLink==null || repository.GetFirstOrDefault().WebApiLink == "")
                    {
                        return Server.Production;
                    }
                   return repository.GetFirstOrDefault().WebApiLink;
                }
                catch (Exception ex)
                {
                    return Server.Production;
                }
            }
        }
        public static int MaxUploadDocumentSize
        {
            get
            {
                ProfileSettingRepository repository = new ProfileSettingRepository();
                // Needs a stored ProfileSetting row; with none, this reads a property on null and
                // the exception reaches the caller, since nothing here catches it.
                return repository.GetFirstOrDefault().MaxUploadDocumentSize;
            }
        }

        public static int MaxOfflineWoSize
        {
            get
            {
                ProfileSettingRepository repository = new ProfileSettingRepository();
                return repository.GetFirstOrDefault().MaxOfflineWoSize;
            }
        }
        public static DataStorage DataStorage
        {
            get
            {
                ProfileSettingRepository repository = new ProfileSettingRepository();
                return repository.GetFirstOrDefault().DataStorage;
            }
        }
        public static HelpAction CurrentHelpAction { get; set; }
    }
}

public enum HelpAction
{
    ToDoList,
    UserName,
    WorkOrders,
    WODetails,
    WoInfo,
    SiteInfo,
    Milestones,
    Document,
    DocumentWOLevel,
    AddDocument,
    Documentinfo,
    UploadDocument,
    Contingency,
    AddContingency,
    FailureType,
    ServiceActivities,
    Activities,
    Items,
    Settings,
    About,
    ChangePassword,
    ManageEmailnotification,
}
