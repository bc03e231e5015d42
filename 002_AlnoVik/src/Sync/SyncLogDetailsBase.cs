/*
 * Stores sync detail rows, one for each pair of PWO_Id and action, through a shared static
 * repository. The public lookup by PWO_Id alone returns the first row of any action.
 */
using System;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;
using System.Linq;
using System.Threading.Tasks;
using AlnoVik.Enums;

namespace AlnoVik.Sync
{
public class SyncLogDetailsBase
{
	static WOSyncLogDetailsRepository syncLogDetailsRepo = new WOSyncLogDetailsRepository ();

	public static async Task SaveLog(WOSyncLogDetails SyncLogDetails)
	{
		var exists = ReadExistsLog (SyncLogDetails.PWO_Id, SyncLogDetails.Action);

		// A row for the same PWO_Id and action is left as it is, so repeated saves add nothing.
		if (exists == null)
		{
			var id = await syncLogDetailsRepo.insertDataAsync (SyncLogDetails);
		}
	}

	public static async Task DeleteLog(int PWO_ID,ePWOActions CurrentAction)
	{
		var exists = ReadExistsLog (PWO_ID, CurrentAction);

		if (exists != null)
		{
			await syncLogDetailsRepo.deleteDataAsync (exists);
		}
	}


		public static WOSyncLogDetails ReadExistsLog(int PWO_ID)
		{
			var detailLog = syncLogDetailsRepo.searchFor (wo => wo.PWO_Id == PWO_ID).FirstOrDefault ();

			return detailLog;
		}

	private static WOSyncLogDetails ReadExistsLog(int PWO_ID,ePWOActions CurrentAction)
	{
		var detailLog = syncLogDetailsRepo.searchFor(wo => (wo.PWO_Id == PWO_ID) && (wo.Action == CurrentAction)).FirstOrDefault();

		return detailLog;
	}


}
}
