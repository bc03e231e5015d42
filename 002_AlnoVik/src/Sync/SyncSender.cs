/*
 * Holds a single sender name, which is set in the constructor and stays publicly settable.
 */
using AlnoVik.DL;
using AlnoVik.Enums;
using AlnoVik.DL.SQLite.Tables;
using Xamarin.Forms;
using AlnoVik.Resx;

namespace AlnoVik.Sync
{
	public class SyncSender
	{
		public string SenderName{ get; set; }
		public SyncSender(string Sender)
		{
			this.SenderName = Sender;
		}
	}
}
