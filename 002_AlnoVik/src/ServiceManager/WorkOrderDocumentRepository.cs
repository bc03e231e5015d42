/*
 * Adds lookups over stored WorkOrderDocument rows: finding rows flagged InProgress and finding
 * rows by exact FileName.
 */
using System.Linq;
using AlnoVik.DL.SQLite;
using AlnoVik.DL.SQLite.Tables;

namespace AlnoVik.ServiceManager
{
    public class WorkOrderDocumentRepository : SQLiteTableOperation<WorkOrderDocument>
    {
        /// <summary>
        /// Returns the first row with InProgress set, or null when no row is flagged.
        /// </summary>
        public WorkOrderDocument ReadInProgressDocuments()
        {
            return (searchFor(fl => fl.InProgress == true).FirstOrDefault());
        }

        /// <summary>
        /// Same filter as ReadInProgressDocuments, but only reports whether a match exists.
        /// </summary>
        public bool HasInProgressDocuments()
        {
            return (searchFor(fl => fl.InProgress == true).Any());
        }

        public bool IsDocumentExists(string FileName)
        {
            return (searchFor(fl => fl.FileName == FileName).Any());
        }

        /// <summary>
        /// Returns null when no row has this FileName; if several match, only the first is
        /// returned.
        /// </summary>
        public WorkOrderDocument ReadExistsDocument(string FileName)
        {
            return (searchFor(fl => fl.FileName == FileName).FirstOrDefault());
        }
    }
}
