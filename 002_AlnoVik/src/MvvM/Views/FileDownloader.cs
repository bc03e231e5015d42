/*
 * Downloads a resource over HTTP into memory and keeps the bytes in GetFile. A separate plain
 * holder carries a document's path, file name, bytes and an exception message.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;



namespace AlnoVik.MvvM.Views
{
    public class FileDownloader
    {
        public byte[] GetFile { get; private set; }
        public async Task<int> DownloadFile(String uri)
        {
            var client = new HttpClient();
            // GetFile is only filled once this await finishes, so callers must await DownloadFile
            // before reading it.
            GetFile = await client.GetByteArrayAsync(uri);
            return 1;
        }


    }

    public class DownloadDocumentObj
    {
        public String exceptipon_message { get; set; }

        public String document_path { get; set; }

        public String file_name { get; set; }

        public byte[] document_stream { get; set; }
    }
}
