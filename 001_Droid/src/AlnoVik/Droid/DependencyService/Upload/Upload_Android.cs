using System;
using System.Threading.Tasks;
using AlnoVik.DependencyServices.Upload;
using AlnoVik.Droid.DependencyService.Upload;
using AlnoVik.MvvM.Models;
using AlnoVik.ServiceManager;
using Xamarin.Forms;

[assembly: Xamarin.Forms.Dependency(typeof(Upload_Android))]

namespace AlnoVik.Droid.DependencyService.Upload
{
    public class Upload_Android : IUpload
    {
        /// <summary>
        /// Uploads in the background, as the sync does ("153" is its group id). The result (the
        /// new id, or "Error" when the upload fails) goes to the upload page, and then, on the main
        /// thread, to the document list so it reloads.
        /// </summary>
        public void UploadFile(int sr_doc_id, int sr_doc_def_id, int sr_uploader_id, int version, string edition, string description, int wo_id, string fileName, string filePath, byte[] fileBytes, int scope)
        {
            var document = new UploadDocumentModel { sr_doc_id = sr_doc_id, sr_doc_def_id = sr_doc_def_id, sr_uploader_id = sr_uploader_id, version = version, edition = edition, description = description, wo_id = wo_id, group_id = "153", is_link = false, document_name = fileName, document_stream = fileBytes, document_link = "", document_placeHolderType = scope };
            Task.Run(async () =>
            {
                string result;
                try
                {
                    result = await DocumentServiceManager.UploadDocument(document);
                }
                catch (Exception)
                {
                    result = "Error";
                }
                MessagingCenter.Send<string, string>("UploadVersion", "UploadDocument", result);
                Device.BeginInvokeOnMainThread(() => MessagingCenter.Send<string, string>("UploadVersionRefresh", "UploadDocumentRefresh", result));
            });
        }
    }
}
