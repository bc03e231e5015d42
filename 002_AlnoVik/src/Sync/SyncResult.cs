/*
 * Message payload holding a synced count and display text.
 */
using AlnoVik.DL;
using AlnoVik.Enums;

namespace AlnoVik.Sync
{
	public class SyncResult
	{
		public int SyncedCount{ get; set; }
		public string SyncMessage{ get; set; }
	}
}
