using System.Threading.Tasks;

namespace AlnoVik.DependencyServices.Download
{
    /// <summary>
    /// Implemented per platform. DownloadFile answers with the message "DownloadDocument" + id,
    /// DownloadWO_Files with "DownloadWODocs".
    /// </summary>
    public interface IDownload
    {
        void DownloadFile(int SR_Document_Version_ID);
        void DownloadWO_Files(int PWO_Id);
        /// <summary>
        /// Returns the saved file's path, or "failure".
        /// </summary>
        Task<string> SaveFile(string fileName, byte[] fileData, string PWO_Ref, string docType);
    }
}
