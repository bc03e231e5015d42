namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// A document of a work order as kept offline.
    /// </summary>
    public class Attachement
    {
        public int PWO_Id { get; set; }
        public int DocumentMasterId { get; set; }
        public string DocumentTypeName { get; set; }
        public string Document_Name { get; set; }
    }
}
