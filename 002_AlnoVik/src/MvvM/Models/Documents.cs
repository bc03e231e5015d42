namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Server document record without the local key or derived display fields of
    /// DocumentPlaceholderModel.
    /// </summary>
    public class Documents
    {

        /// <summary>
        /// /api/documents/Creator_Id
        /// </summary>
        public int Creator_Id { get; set; }

        /// <summary>
        /// /api/documents/Doc_Status
        /// </summary>
        public string Doc_Status { get; set; }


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
        public int Master_Missions_Id { get; set; }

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
        public int Site_Id { get; set; }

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
        public int SR_Document_Approval_Status_Id { get; set; }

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
    }
}
