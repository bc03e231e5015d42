namespace AlnoVik.DependencyServices.Upload
{
    /// <summary>
    /// Implemented per platform. The result comes back as the message "UploadDocument", and
    /// the list refresh as "UploadDocumentRefresh".
    /// </summary>
    public interface IUpload
    {
        void UploadFile(int sr_doc_id, int sr_doc_def_id, int sr_uploader_id, int version, string edition, string description, int wo_id, string fileName, string filePath, byte[] fileBytes, int scope);
    }
}
