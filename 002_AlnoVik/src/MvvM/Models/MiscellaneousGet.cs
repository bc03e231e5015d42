namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// Document type and category pair read from the documents service.
    /// </summary>
    public class MiscellaneousGet
    {

        /// <summary>
        /// /api/documents/SR_Doc_Type_Name
        /// </summary>
        public string SR_Doc_Type_Name { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Type_Id
        /// </summary>
        public int SR_Doc_Type_Id { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Category_Name
        /// </summary>
        public string SR_Doc_Category_Name { get; set; }

        /// <summary>
        /// /api/documents/SR_Doc_Category_Id
        /// </summary>
        public int SR_Doc_Category_Id { get; set; }
    
    }
}
