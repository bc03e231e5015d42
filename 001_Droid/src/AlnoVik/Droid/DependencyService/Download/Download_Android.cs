using System.Threading.Tasks;
using Android.App;
using Android.Content;
using AlnoVik.DependencyServices.Download;
using AlnoVik.Droid.DependencyService.Download;

[assembly: Xamarin.Forms.Dependency(typeof(Download_Android))]

namespace AlnoVik.Droid.DependencyService.Download
{
    /// <summary>
    /// Downloads run in DownloadService, which answers with the messages the callers wait for.
    /// </summary>
    public class Download_Android : IDownload
    {
        public void DownloadFile(int SR_Document_Version_ID)
        {
            Start("SR_Document_Version_ID", SR_Document_Version_ID);
        }

        public void DownloadWO_Files(int PWO_Id)
        {
            Start("PWO_ID", PWO_Id);
        }

        /// <summary>
        /// Saved where DownloadService saves. The caller has put PWO_Ref into the name already, and
        /// the type does not change the folder.
        /// </summary>
        public Task<string> SaveFile(string fileName, byte[] fileData, string PWO_Ref, string docType)
        {
            return Task.FromResult(DownloadService.SaveFile(fileName, fileData));
        }

        static void Start(string extra, int id)
        {
            var context = Application.Context;
            context.StartService(new Intent(context, typeof(DownloadService)).PutExtra(extra, id));
        }
    }
}
