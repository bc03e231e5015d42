using Android.App;
using Android.Content;
using Android.Webkit;
using AlnoVik.DependencyServices.FileBrowser;
using AlnoVik.Droid.DependencyService.FileBrowser;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(FileBrowser_Android))]

namespace AlnoVik.Droid.DependencyService.FileBrowser
{
    public class FileBrowser_Android : IFileBrowser
    {
        /// <summary>
        /// The picked file comes back from FileListFragment as the "ChooseFile" message.
        /// </summary>
        public void OpenDialog()
        {
            CrossCurrentActivity.Current.Activity.StartActivity(typeof(FileBrowserActivity));
        }

        /// <summary>
        /// Throws ActivityNotFoundException when no app on the phone views the file's type.
        /// </summary>
        public void Openfile(string filePath)
        {
            Application.Context.StartActivity(ViewIntent(filePath));
        }

        internal static Intent ViewIntent(string filePath)
        {
            var file = new Java.IO.File(filePath);
            var type = MimeTypeMap.Singleton.GetMimeTypeFromExtension(MimeTypeMap.GetFileExtensionFromUrl(file.AbsolutePath));
            return new Intent(Intent.ActionView).SetDataAndType(Android.Net.Uri.FromFile(file), type).AddFlags(ActivityFlags.NewTask | ActivityFlags.GrantReadUriPermission);
        }
    }
}
