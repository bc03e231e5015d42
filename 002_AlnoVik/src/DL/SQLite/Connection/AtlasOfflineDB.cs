/*
 * Owns the one SQLite connection the local store uses and the table schema on it. The first
 * getInstance call runs the private constructor, which gets the connection from the platform
 * ISQLite service and creates every table; later calls return the same object.
 * SQLiteTableOperation<T> takes the connection through getDatabase and serializes its operations
 * on Locker. DropTables removes the same set of tables, so AddTables must run again before any
 * table is read or written.
 */
using AlnoVik.DependencyServices.LocalDB;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.MvvM.Models;
using SQLite;
using Xamarin.Forms;

namespace AlnoVik.DL.SQLite.Connection
{
    public class AtlasOfflineDB
    {
        /// <summary>
        /// Static, so the constructor sets it once and every user of getDatabase shares this one
        /// connection.
        /// </summary>
        private static global::SQLite.SQLiteConnection database;
        private static AtlasOfflineDB _instance;
        /// <summary>The one lock for every write on the shared connection, whatever the table.</summary>
        public static readonly object Locker = new object();
        /// <summary>
        /// Creates the instance lazily, so opening the connection and creating the tables happen on
        /// the first call, not when the type loads.
        /// </summary>
        public static AtlasOfflineDB getInstance()
        {
            if (_instance == null)
            {
                _instance = new AtlasOfflineDB();
            }
            return _instance;
        }
        private AtlasOfflineDB()
        {
            // The platform's ISQLite implementation chooses the database file. If this throws,
            // _instance stays null and the next getInstance call tries again.
            database = DependencyService.Get<ISQLite>().GetConnection();
            AddTables();
        }
        public SQLiteConnection getDatabase()
        {
            return database;
        }
        /// <summary>
        /// CreateTable leaves an existing table and its rows in place, so running this on every
        /// construction keeps stored data. A new row type needs a line here, and one in DropTables,
        /// before its table operations can work.
        /// </summary>
        public void AddTables()
        {
            database.CreateTable<DocumentInfo>();
            database.CreateTable<WorkOrderDocument>();
            database.CreateTable<CurrentUserTable>();
            database.CreateTable<AlnoVik.MvvM.Models.WorkOrderModel>();
            database.CreateTable<SiteInfoModel>();
            database.CreateTable<MilestoneModel>();
            database.CreateTable<ContingencyModel>();
            database.CreateTable<WOItemModel>();
            database.CreateTable<ProjectServiceModel>();
            database.CreateTable<ActivityModel>();
            database.CreateTable<DocumentUpload_Sync>();
            database.CreateTable<AddMiscellaneousSyncTable>();
            database.CreateTable<DocumentScopeModel>();
            database.CreateTable<DocumentPlaceholderModel>();
            database.CreateTable<DocumentAcknowldgeModel>();
            database.CreateTable<MilestonesOfflineTable>();
            database.CreateTable<SRFailureTYPESNAME>();
            database.CreateTable<FailerProjectServices>();
            database.CreateTable<GetAllService>();
            database.CreateTable<ActivityServices>();
            database.CreateTable<MiscellaneousOfflineTable>();
            database.CreateTable<DocumentSubmit_Table>();
            database.CreateTable<LoggerTable>();
            database.CreateTable<DocumentDwonloadTable>();
            database.CreateTable<SaveAttachmentOfflineTable>();
            database.CreateTable<AddContingencySyncTable>();
            database.CreateTable<DeleteContingencySyncTable>();
            database.CreateTable<WOSyncLog>();
            database.CreateTable<WOSyncLogDetails>();
            database.CreateTable<ProfileSetting>();
        }
        /// <summary>
        /// Every table created above is dropped here.
        /// </summary>
        public void DropTables()
        {
            database.DropTable<AlnoVik.DL.SQLite.Tables.WorkOrderDocument>();
            database.DropTable<AlnoVik.DL.SQLite.Tables.CurrentUserTable>();
            database.DropTable<AlnoVik.MvvM.Models.WorkOrderModel>();
            database.DropTable<SiteInfoModel>();
            database.DropTable<MilestoneModel>();
            database.DropTable<ContingencyModel>();
            database.DropTable<WOItemModel>();
            database.DropTable<ProjectServiceModel>();
            database.DropTable<ActivityModel>();
            database.DropTable<DocumentUpload_Sync>();
            database.DropTable<AddMiscellaneousSyncTable>();
            database.DropTable<DocumentScopeModel>();
            database.DropTable<DocumentPlaceholderModel>();
            database.DropTable<DocumentAcknowldgeModel>();
            database.DropTable<MilestonesOfflineTable>();
            database.DropTable<DocumentInfo>();
            database.DropTable<SRFailureTYPESNAME>();
            database.DropTable<FailerProjectServices>();
            database.DropTable<GetAllService>();
            database.DropTable<ActivityServices>();
            database.DropTable<MiscellaneousOfflineTable>();
            database.DropTable<DocumentSubmit_Table>();
            database.DropTable<LoggerTable>();
            database.DropTable<DocumentDwonloadTable>();
            database.DropTable<SaveAttachmentOfflineTable>();
            database.DropTable<AddContingencySyncTable>();
            database.DropTable<DeleteContingencySyncTable>();
            database.DropTable<WOSyncLog>();
            database.DropTable<WOSyncLogDetails>();
            database.DropTable<ProfileSetting>();
        }
    }
}
