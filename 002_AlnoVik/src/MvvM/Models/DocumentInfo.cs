/*
 * Describes one document version as stored locally in SQLite, keyed by an auto-increment ID, with
 * nullable dates for update, upload and sending. An instance can be created empty or seeded from
 * an Attachement. Seeding copies only the work order id, the document master id and the file name;
 * every other field keeps its default until set. Base64FileContent carries the file itself as text
 * in the same row.
 */
using System;
using SQLite;

namespace AlnoVik.MvvM.Models
{
    public class DocumentInfo
    {
        /// <summary>
        /// Local key assigned by SQLite on insert, distinct from DocumentId and the SR_
        /// identifiers.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        public int ID { get; set; }
    
        public int SR_Document_Version_ID { get; set; }
        public int SR_Document_Id { get; set; }
        public int SR_Uploader_ID { get; set; }
        public int Group_Id { get; set; }
        public DateTime? Update_Date { get; set; }
        public DateTime? Upload_Date { get; set; }
        public int Version { get; set; }
        public int Edition { get; set; }
        public double FileSize { get; set; }
        public int SR_Document_Approval_Status_Id { get; set; }
        public string SR_Document_Approval_Status_Comment { get; set; }
        public bool Is_Direct_From_Subco { get; set; }
        public bool Is_Submitted_By_Subco { get; set; }
        public bool Is_Link { get; set; }
        public string File_Name { get; set; }
        public string Document_Path { get; set; }
        public string Description { get; set; }
        public bool Is_Downloaded { get; set; }
        public int PWO_ID { get; set; }
        public bool Is_Delete { get; set; }
        public int Last_Update_Id { get; set; }
        public int Sr_Doc_Subco_Id { get; set; }
        public int Send_By { get; set; }
        public DateTime? Send_Date { get; set; }
        public int Company_Id { get; set; }
        public string UpoaderName { get; set; }
        public string SenderName { get; set; }
        public string Company_Name { get; set; }
        public bool Enable { get; set; }
        public bool IsSubcoDeliverable { get; set; }

        /// <summary>
        /// Parameterless constructor that SQLite-net needs to build rows it reads back.
        /// </summary>
        public DocumentInfo()
        {
        }

        /// <summary>
        /// After seeding, DocumentId and ID are still 0; ID is set only when SQLite inserts the
        /// row.
        /// </summary>
        public DocumentInfo(Attachement document)
        {
            PWO_ID = document.PWO_Id;
            SR_Document_Id = document.DocumentMasterId;
            File_Name = document.Document_Name;
        }

        public int DocumentId { get; set; }
        /// <summary>
        /// The downloaded file, kept in the row so it opens without a connection.
        /// </summary>
        public string Base64FileContent { get; set; }
    }
}
