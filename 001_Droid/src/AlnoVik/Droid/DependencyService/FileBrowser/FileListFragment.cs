using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using AlnoVik.Models;
using AlnoVik.MvvM.Models;

namespace AlnoVik.Droid.DependencyService.FileBrowser
{
    /// <summary>
    /// Lists the folders and files of the device's storage, whose root is "/", hidden ones left out.
    /// Tapping a folder opens it; tapping a file sends it to the upload page ("ChooseFile") and
    /// closes the browser.
    /// </summary>
    public class FileListFragment : ListFragment
    {
        public string currentLocation = "/";
        List<Java.IO.File> files = new List<Java.IO.File>();

        /// <summary>The folder above the current one; the root's is the root.</summary>
        public string PreviousDir
        {
            get
            {
                var slash = currentLocation.TrimEnd('/').LastIndexOf('/');
                return slash <= 0 ? "/" : currentLocation.Substring(0, slash);
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            RefreshFilesList(currentLocation);
        }

        /// <summary>Shows the folder at path, or finishes the browser for "Close".</summary>
        public void RefreshFilesList(string path)
        {
            if (path == "Close")
            {
                Activity.Finish();
                return;
            }
            currentLocation = path;
            Activity.Title = path;
            var folder = new Java.IO.File(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath + path);
            files = (folder.ListFiles() ?? new Java.IO.File[0]).Where(f => !f.Name.StartsWith(".")).ToList();
            ListAdapter = new ArrayAdapter<string>(Activity, Android.Resource.Layout.SimpleListItem1, files.Select(f => f.IsDirectory ? f.Name + "/" : f.Name).ToList());
        }

        public override void OnListItemClick(ListView l, View v, int position, long id)
        {
            var file = files[position];
            if (file.IsDirectory)
            {
                RefreshFilesList(currentLocation.TrimEnd('/') + "/" + file.Name);
                return;
            }
            Xamarin.Forms.MessagingCenter.Send<FileSender, DocumentFile>(new FileSender(), "ChooseFile", new DocumentFile { FileName = file.Name, FullFilePath = file.AbsolutePath });
            RefreshFilesList("Close");
        }
    }
}
