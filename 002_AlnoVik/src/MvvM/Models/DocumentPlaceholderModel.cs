/*
 * Holds one document placeholder from the document API, stored in SQLite under an auto-increment
 * local Id, with read-only views computed from the approval status id.
 * SR_Document_Approval_Status_Id drives three derived values. Doc_Status_Color maps ids 1 to 5 to
 * fixed hex colours, and SR_Document_Approval_Status_Name maps them to English names, with "NA"
 * for anything else. SR_Document_Approval_Status_Name_Display turns that name into a translation
 * key. Both getters recompute on each read and overwrite their backing fields, so a value assigned
 * through either setter lasts only until the next read. Doc_Status_Color carries [Ignore]; the
 * name property does not.
 */
using SQLite;
using AlnoVik.Helpers;

namespace AlnoVik.MvvM.Models
{
    public class DocumentPlaceholderModel
    {
        /// <summary>
        /// Local identifier of the entity.
        /// </summary>
        /// <value></value>
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        /// <summary>
        /// /api/documents/Creator_Id
        /// </summary>
        public int Creator_Id { get; set; }

        /// <summary>
        /// /api/documents/Doc_Status
        /// </summary>
        public string Doc_Status { get; set; }

        /// <summary>
        /// Colour of the approval status
        /// </summary>
        [Ignore]
        public string Doc_Status_Color {
            // Recomputed on each read from the status id; the default id 0 and any id outside 1 to
            // 5 fall through to "#208820".
            get
            {
                // Example: an id of 3 selects "#40B070", while an id of 7 selects the fallback
                // colour.
                if (_SR_Document_Approval_Status_Id == 1)
                { _Doc_Status_Color = "#708090";}
                else if (_SR_Document_Approval_Status_Id == 2)
                { _Doc_Status_Color = "#6058D0"; }
                else if (_SR_Document_Approval_Status_Id == 3)
                { _Doc_Status_Color = "#40B070"; }
                else if (_SR_Document_Approval_Status_Id == 4)
                { _Doc_Status_Color = "#9000D0"; }
                else if (_SR_Document_Approval_Status_Id == 5)
                { _Doc_Status_Color = "#FF1090"; }
                else
                 {_Doc_Status_Color = "#208820";}
                
                  // Returns the field just written, so the last computed colour also remains in
                  // _Doc_Status_Color.
                  return _Doc_Status_Color;
            }
            // A set value survives only until the next read, which replaces it with the colour
            // derived from the id.
            set { _Doc_Status_Color = value; }
        }
        /// <summary>
        /// Shared by both derived getters: reading Doc_Status_Color or
        /// SR_Document_Approval_Status_Name writes to it.
        /// </summary>
        string _Doc_Status_Color;

        /// <summary>
        /// /api/documents/Language_Id
        /// </summary>
        public int Language_Id { get; set; }

        /// <summary>
        /// /api/documents/Last_Update_Date
        /// </summary>
        public string Last_Update_Date { get; set; }

        /// <summary>
        /// /api/documents/Last_Update_Id
        /// </summary>
        public int Last_Update_Id { get; set; }

        /// <summary>
        /// /api/documents/Master_Missions_Id
        /// </summary>
        public string Master_Missions_Id { get; set; }

        /// <summary>
        /// /api/documents/Owner
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// /api/documents/PWO_ID
        /// </summary>
        public int PWO_ID { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Category_Id
        /// </summary>
        public int SR_Doc_Category_Id { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Def_Id
        /// </summary>
        public int SR_Doc_Def_Id { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Name
        /// </summary>
        public string SR_Doc_Name { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Scope_Id
        /// </summary>
        public int SR_Doc_Scope_Id { get; set; }

        /// <summary>
        /// /api/documents/SR_Document_Id
        /// </summary>
        public int SR_Document_Id { get; set; }

        /// <summary>
        /// /api/documents/Is_Applicable
        /// </summary>
        public bool Is_Applicable { get; set; }

        /// <summary>
        /// /api/documents/SR_Document_Ref
        /// </summary>
        public string SR_Document_Ref { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Type_Name
        /// </summary>
        public string SR_Doc_Type_Name { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Category_Name
        /// </summary>
        public string SR_Doc_Category_Name { get; set; }

        /// <summary>
        /// /api/documents/Enable
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// /api/documents/SubcoAccess
        /// </summary>
        public bool SubcoAccess { get; set; }

        /// <summary>
        /// /api/documents/visible
        /// </summary>
        public bool visible { get; set; }

        /// <summary>
        /// /api/documents/Site_Id
        /// </summary>
        public string Site_Id { get; set; }

        /// <summary>
        /// /api/documents/version
        /// </summary>
        public int version { get; set; }

        /// <summary>
        /// /api/documents/Edition
        /// </summary>
        public int Edition { get; set; }

        /// <summary>
        /// /api/documents/path
        /// </summary>
        public string Document_Path { get; set; }

        /// <summary>
        /// /api/documents/Name
        /// </summary>
        public string Document_Name { get; set; }

        /// <summary>
        /// /api/documents/Comment
        /// </summary>
        public string SR_Document_Approval_Status_Comment { get; set; }

        /// <summary>
        /// /api/documents/Document_Version_ID
        /// </summary>
        public int SR_Document_Version_ID { get; set; }

        /// <summary>
        /// /api/documents/Is_Link
        /// </summary>
        public bool Is_Link { get; set; }

        /// <summary>
        /// /api/documents/SR_Document_Approval_Status_Id
        /// </summary>
        int _SR_Document_Approval_Status_Id;
        /// <summary>
        /// The single input for both the colour and the status name; a change shows up on their
        /// next read, and no change notification is raised because this class raises none.
        /// </summary>
        public int SR_Document_Approval_Status_Id { get { return _SR_Document_Approval_Status_Id; } set { _SR_Document_Approval_Status_Id = value; } }

        /// <summary>
        /// /api/documents/SR_Document_Approval_Status_Id_Name
        /// </summary>
        string _SR_Document_Approval_Status_Name;
        /// <summary>
        /// Derived from the status id: 1 Created, 2 Submitted, 3 Approved, 4 Rejected, 5 Released,
        /// anything else NA. A value loaded from the database through the setter is replaced on the
        /// next read.
        /// </summary>
        public string SR_Document_Approval_Status_Name{
            get{

                // Each branch also writes "#708090" to the colour field; Doc_Status_Color
                // recomputes from the id before returning, so callers do not see this value
                // through it.
                if (_SR_Document_Approval_Status_Id == 1)
                { _SR_Document_Approval_Status_Name = "Created"; _Doc_Status_Color = "#708090"; }
                else if (_SR_Document_Approval_Status_Id == 2)
                { _SR_Document_Approval_Status_Name = "Submitted"; _Doc_Status_Color = "#708090"; }
                else if (_SR_Document_Approval_Status_Id == 3)
                { _SR_Document_Approval_Status_Name = "Approved"; _Doc_Status_Color = "#708090"; }
                else if (_SR_Document_Approval_Status_Id == 4)
                { _SR_Document_Approval_Status_Name = "Rejected"; _Doc_Status_Color = "#708090"; }
                else if (_SR_Document_Approval_Status_Id == 5)
                { _SR_Document_Approval_Status_Name = "Released"; _Doc_Status_Color = "#708090"; }
                else { _SR_Document_Approval_Status_Name = "NA"; _Doc_Status_Color = "#708090"; }

                return _SR_Document_Approval_Status_Name;

            }
            // Kept only until the next get, which replaces it with the name derived from the id.
            set { _SR_Document_Approval_Status_Name = value; }
        }

        /// <summary>
        /// /api/documents/SR_Document_Approval_Status_Name_Display
        /// </summary>
        public string SR_Document_Approval_Status_Name_Display
        {
            get
            {
                // Example: status id 4 gives the name "Rejected" and the key
                // "DocumentStatus_Rejected", while an unknown id gives "DocumentStatus_NA";
                // translation entries must match these English spellings exactly.
                return TranslationHelper.Translate("DocumentStatus_" + SR_Document_Approval_Status_Name);
            }
        }

        /// <summary>
        /// /api/documents/Is_Expected_From_Subco
        /// </summary>
            public bool Is_Expected_From_Subco { get; set; }

        /// <summary>
        /// /api/documents/FileSize
        /// </summary>
        public double FileSize { get; set; }

        /// <summary>
        /// /api/documents/Group_Id
        /// </summary>
        public int Group_Id { get; set; }

        /// <summary>
        /// /api/documents/ACK_Date
        /// </summary>
        public string ACK_Date { get; set; }

        /// <summary>
        /// /api/documents/ACK_By
        /// </summary>
        public int ACK_By { get; set; }

        /// <summary>
        /// /api/documents/Site_Name
        /// </summary>
        public string Site_Name { get; set; }

        /// <summary>
        /// /api/documents/Site_Code
        /// </summary>
        public string Site_Code { get; set; }

        /// <summary>
        /// /api/documents/Is_Edition
        /// </summary>
        public bool Is_Edition { get; set; }

        /// <summary>
        /// /api/documents/IsSubcoDeliverable
        /// </summary>
        public bool IsSubcoDeliverable { get; set; }

        /// <summary>
        /// /api/documents/Sr_Doc_Subco_Id
        /// </summary>
        public int Sr_Doc_Subco_Id { get; set; }

        /// <summary>
        /// /api/documents/Language_Name
        /// </summary>
        public string Language_Name { get; set; }

        /// <summary>
        /// /api/documents/Is_Submitted_By_Subco
        /// </summary>
        public int Is_Submitted_By_Subco { get; set; }

         /// <summary>
        /// /api/documents/SavedOffline
        /// </summary>
        public bool SavedOffline { get; set; }

        /// <summary>
        /// /api/documents/AddMiscellaneousRepository_ID
        /// </summary>
        public int AddMiscellaneousRepository_ID { get; set; }

        /// <summary>
        /// /api/documents/Scope_Name
        /// </summary>
        public string Scope_Name { get; set; }
    }
}
