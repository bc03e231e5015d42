/*
 * Named string constants for the kinds of sync work, most paired with an exception counterpart.
 * Both members of a pair are plain strings, so code that compares them must match the exact text.
 * The fields are static but not readonly.
 */
namespace AlnoVik.Sync
{
public class SyncType
{
	public static string DocumentSubmitSync = "DocumentSubmitSync";
	/// <summary>
	/// The value keeps the word "Sync" that the field name drops.
	/// </summary>
	public static string DocumentSubmitException = "DocumentSubmitSyncException";
	
	/// <summary>
	/// The spelling "Acknowldge" is part of the value, so any match must use it.
	/// </summary>
	public static string DocumentAcknowldgeSync = "DocumentAcknowldgeSync";
	public static string DocumentAcknowldgeSyncException = "DocumentAcknowldgeSyncException";
	
	public static string AddMiscellaneousSync = "AddMiscellaneousSync";
	public static string AddMiscellaneousSyncException = "AddMiscellaneousSync";
	
	public static string DocumentUploadSync = "DocumentUploadSync";
	public static string DocumentUploadSyncException = "DocumentUploadSyncException";
	
	public static string WorkOrderDocumentSync = "WorkOrderDocumentSync";
	public static string WorkOrderDocumentSyncException = "WorkOrderDocumentSyncException";
	
	public static string MilestonesSync = "MilestonesSync";
	public static string MilestonesSyncException = "MilestonesSyncException";

    public static string WorkOrderChangesSync = "WorkOrderChangesSync";
    public static string WorkOrderChangesSyncException = "WorkOrderChangesSyncException";

    /// <summary>
    /// This entry and the next have no exception counterpart.
    /// </summary>
    public static string WorkOrderContingencyChangesSync = "WorkOrderContingencyChangesSync";

    public static string WorkOrderDeleteContingencySync = "WorkOrderDeleteContingencySync";

	public static string LoggerSync = "LoggerSync";
}
}
