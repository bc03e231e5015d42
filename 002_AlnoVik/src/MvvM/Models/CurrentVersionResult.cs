/*
 * Holds a version check reply: the version, messages, and a download link.
 */
using System;

namespace AlnoVik.MvvM.Models
{
    public class CurrentVersionResult
    {
        public string Version { get; set; }
        public string ExceptionMessage { get; set; }
        public string Message { get; set; }
        public string DownloadLink { get; set; }
    }
}
