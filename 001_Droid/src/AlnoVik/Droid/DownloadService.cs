using System;
using Android.App;
using Android.Content;
using Android.OS;
using Java.IO;


using Android.Support.V4.App;
using Android.Media;
using Android.Net.Wifi;
using Android.Util;
using ModernHttpClient;
using AlnoVik.Configuration;
using System.Collections.Generic;
using AlnoVik.Enums;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;
using Xamarin.Forms;
using Resource = AlnoVik.Droid.Resource;
using AlnoVik.MvvM.Views;


using Java.Net;
using System.IO;
using Android.Webkit;

namespace AlnoVik.Droid
{
    [Service]
    public class DownloadService : IntentService
    {
        /// <summary>
        /// An extra SR_Document_Version_ID selects a single-document download; otherwise PWO_ID
        /// selects a bulk download of every offline attachment for that work order. A zero value
        /// means the extra was absent. The work is waited for here, so the service handles one
        /// intent at a time and stops only when it is done.
        /// </summary>
        protected override void OnHandleIntent(Intent intent)
        {
            int SR_Document_Version_ID = intent.GetIntExtra("SR_Document_Version_ID", 0);
            if (SR_Document_Version_ID != 0)
            {
                DownloadDocumentObj item = DocumentServiceManager.DownloadDocument(SR_Document_Version_ID).Result;
                // The message name carries the version ID so that only the page waiting for this
                // document receives the result.
                Xamarin.Forms.MessagingCenter.Send<string, DownloadDocumentObj>("Doc", "DownloadDocument" + SR_Document_Version_ID, item);
            }
            else
            {
                var PWO_ID = intent.GetIntExtra("PWO_ID", 0);

                
                if (PWO_ID != 0)
                {
                    var Status = true;
                    try
                    {
                        var docs = new DocumentDwonloadTableRepository();
                        var attachments = new AttachmentOfflineTableRepository();
                        List<SaveAttachmentOfflineTable> att = attachments.searchFor(db => db.PWO_ID == PWO_ID);
                        foreach (var item in att)
                        {
                            var document = DocumentServiceManager.DownloadDocument(item.SR_Document_Version_ID).Result;
                            // Only file names with a dot after the first character are saved. For
                            // "report.v2.pdf" with WO_Ref 77, the name becomes "report_77.v2.pdf",
                            // because the split is at the first dot.
                            if (document.file_name.Length > 0)
                            {
                                var downloadRows = docs.searchFor(st => st.AttachmentOfflineID == item.AttachmentOfflineID);
                                if (downloadRows.Count > 0)
                                {
                                    if (document.file_name.IndexOf(".") > 0)
                                    {
                                        var fileName = document.file_name.Substring(0, document.file_name.IndexOf("."));
                                        var ext = document.file_name.Substring(document.file_name.IndexOf("."));
                                        downloadRows[0].FilePath = SaveFile(fileName + "_" + item.WO_Ref + ext, document.document_stream);
                                        if (downloadRows[0].FilePath != "failure")
                                            docs.editDataAsync(downloadRows[0]).Wait();
                                        else
                                            Status = false;
                                    }
                                }
                            }
                        }
                        // The attachment rows are removed only after every download succeeded; a file
                        // that could not be saved, or any exception, skips this and reports Status
                        // false.
                        if (Status)
                            attachments.deleteAllDataAsync(att).Wait();
                    }
                    catch (System.Exception)
                    {
                        Status = false;
                    }
                    Xamarin.Forms.MessagingCenter.Send<string, bool>("DownloadService", "DownloadWODocs", Status);
                }
            }
        }
        /// <summary>
        /// Returns the full saved path, or "failure" when the name would escape the ATLAS-DOCs
        /// folder, the folder cannot be made or the file cannot be written.
        /// </summary>
        public static string SaveFile(string filename, byte[] FileData)
        {
            // Unless storage is LocalStorage, files go to the app's own files folder.
            Java.IO.File path = Android.App.Application.Context.FilesDir;
            if (AppSetting.DataStorage == DataStorage.LocalStorage)
            {
                path = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryDownloads);
            }
            string Path_Destination = path.ToString() + "/ATLAS-DOCs";

            string path_name = System.IO.Path.Combine(path.AbsolutePath + "/ATLAS-DOCs", filename);
            try
            {
                // Names containing ".." or absolute segments are rejected by comparing resolved
                // full paths. The trailing separator stops a sibling such as "ATLAS-DOCsX" from
                // passing the prefix check.
                string baseFull = System.IO.Path.GetFullPath(path.AbsolutePath + "/ATLAS-DOCs").TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
                if (!System.IO.Path.GetFullPath(path_name).StartsWith(baseFull, StringComparison.Ordinal))
                {
                    return "failure";
                }

                var fileDir = new Java.IO.File(Path_Destination);
                bool DirFlag = true;
                if (!fileDir.Exists())
                {
                    // Mkdir creates only the last level, so this relies on the parent directory
                    // existing.
                    DirFlag = fileDir.Mkdir();
                }
                if (DirFlag == true)
                {
                    System.IO.File.WriteAllBytes(path_name, FileData);
                }
                else {
                    path_name = "failure";
                }


            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.ToString());
                path_name = "failure";
            }

            return path_name;

        }


    }
}
