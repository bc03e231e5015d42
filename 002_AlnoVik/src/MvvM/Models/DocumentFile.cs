namespace AlnoVik.MvvM.Models
{
    /// <summary>
    /// This class represents the file sent for upload documents
    /// </summary>
    public class DocumentFile
    {
        public int PWO_ID { get; set; }
        public string FileName { get; set; }
        public string FullFilePath { get; set; }
        public byte[] FileBytes { get; set; }
    }
}
