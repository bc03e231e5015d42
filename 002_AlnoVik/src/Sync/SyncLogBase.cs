/*
 * Keeps one sync-log row per PWO_Id in a shared static repository and broadcasts progress through
 * the Xamarin.Forms MessagingCenter. SaveLog creates or resets the row, ExecuteWOLog then stamps
 * its start and later its finish, and the other methods record the current action and error state.
 * The Notify methods send SyncResult payloads under the "SyncLog" or "SyncLogPage" messages.
 */
using System;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;
using System.Threading.Tasks;
using AlnoVik.Enums;
using System.Linq;
using Xamarin.Forms;

namespace AlnoVik.Sync
{
	public class SyncLogBase
	{
		/// <summary>
		/// Shared by every static method here; each lookup takes the first row whose PWO_Id
		/// matches.
		/// </summary>
		static WOSyncLogRepository syncLogRepo = new WOSyncLogRepository ();

		public static async Task<int> SaveLog(WOSyncLog SyncLog)
		{
			var WOSyncLog = syncLogRepo.searchFor(sl => sl.PWO_Id == SyncLog.PWO_Id).FirstOrDefault();

			if (WOSyncLog == null)
			{
				var rowsCount = await syncLogRepo.insertDataAsync(SyncLog);
				return rowsCount;
			}
			else
			{
				// An existing row is reused rather than replaced: its flags and timestamps are
				// cleared and saved, so the passed-in record is only inserted when no row exists.
				WOSyncLog.IsStarted = false;
				WOSyncLog.IsFinished = false;

				WOSyncLog.Start_Sync = null;
				WOSyncLog.End_Sync = null;

				var rowsCount = await syncLogRepo.editDataAsync(WOSyncLog);

				return rowsCount;
			}
		}

		public static async Task DeleteLog(int PWO_ID)
		{
			var WOSyncLog = syncLogRepo.searchFor(sl => sl.PWO_Id == PWO_ID).FirstOrDefault();

			if (WOSyncLog != null)
			{
				await syncLogRepo.deleteDataAsync(WOSyncLog);
				
			}
		}

		public static async Task<int> ExecuteWOLog(int PWO_Id,bool IsFinished)
		{
			var WOSyncLog = syncLogRepo.searchFor(sl => sl.PWO_Id == PWO_Id).FirstOrDefault();

			if (WOSyncLog != null)
			{
				// false marks the start and true marks the end, so a full run calls this twice.
				// The method returns 0 when no row matches.
				if (!IsFinished)
				{
					WOSyncLog.IsStarted = true;
					WOSyncLog.Start_Sync = DateTime.Now;
				}
				else
				{
					WOSyncLog.End_Sync = DateTime.Now;
					WOSyncLog.IsFinished = IsFinished;
				}

				var rowsCount = await syncLogRepo.editDataAsync(WOSyncLog);
				return rowsCount;

			}

			return 0;
		}


		public static async Task ChangeWOSyncAction(int PWO_Id,ePWOActions action)
		{
			var WOSyncLog = syncLogRepo.searchFor (sl => sl.PWO_Id == PWO_Id).FirstOrDefault ();

			if (WOSyncLog != null)
			{
				WOSyncLog.CurrentAction = action;
				await syncLogRepo.editDataAsync (WOSyncLog);
			}

			// Sent even when no row matched, so listeners refresh either way.
			SyncLogBase.NotifySyncRefresh();
		}
		public static async Task UpdateLogWithError(int PWO_ID, bool HasError)
		{
			var log = syncLogRepo.searchFor(sl => sl.PWO_Id == PWO_ID);
			if (log != null && log.Count > 0)
			{
				var first = log.FirstOrDefault();
				first.IsFinishedWithErrors = HasError;
				await syncLogRepo.editDataAsync(first);
			}
		}
		public static void Notify(ePWOActions CurrentAction, string PWO_Ref, int SyncedCount)
		{
			var Message = AlnoVik.Resx.AppResources.Syncing + " " + PWO_Ref;
			var Result = new SyncResult () { SyncedCount = SyncedCount, SyncMessage = Message};

			// The sender is the action's name as a string, so subscribers must listen for a string
			// sender and a SyncResult argument.
			MessagingCenter.Send (CurrentAction.ToString (), "SyncLog", Result);
		}
		public static void Notify(string CurrentAction, int SyncedCount)
		{
			var Message = AlnoVik.Resx.AppResources.Syncing + " " + CurrentAction;
			var Result = new SyncResult () { SyncedCount = SyncedCount, SyncMessage = Message };
			MessagingCenter.Send (CurrentAction, "SyncLog", Result);
		}
		public static void NotifySyncRefresh()
		{
			var Result = new SyncResult () { SyncMessage = "Refresh" };
			MessagingCenter.Send ("Sync", "SyncLogPage", Result);
		}

		public static void NotifyFinished()
		{
			// Twelve-hour clock, so 14:05 becomes "02:05 PM".
			var Message = AlnoVik.Resx.AppResources.Finished_At + " " + DateTime.Now.ToString ("hh:mm tt");
			var Result = new SyncResult () { SyncMessage = Message};

			MessagingCenter.Send ("Sync", "SyncLog", Result);
		}
	}
}
