// Stand-in for the Xam.Plugin.Media package (not served by any registry): only the members the app calls.
// The camera and the gallery are files of a folder on the device; the user picks one through the Forms
// action sheet, which the device shows.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile : IDisposable
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public void Dispose()
        {
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync();
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current => Device;

        /// <summary>The device's camera and gallery; the device sets their folders.</summary>
        public static readonly DeviceMedia Device = new DeviceMedia();
    }

    public class DeviceMedia : IMedia
    {
        /// <summary>Photos the gallery offers.</summary>
        public string GalleryFolder { get; set; }

        /// <summary>What the camera sees: taking a photo stores one of these files under the app's pictures.</summary>
        public string CameraFolder { get; set; }

        /// <summary>Where taken photos are stored.</summary>
        public string PicturesFolder { get; set; }

        public bool IsCameraAvailable => Directory.Exists(CameraFolder);
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => Directory.Exists(GalleryFolder);

        public async Task<MediaFile> PickPhotoAsync()
        {
            var chosen = await Choose("Gallery", GalleryFolder);
            return chosen == null ? null : new MediaFile(chosen);
        }

        public async Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var shot = await Choose("Camera", CameraFolder);
            if (shot == null)
                return null;
            var folder = Path.Combine(PicturesFolder, options.Directory ?? "");
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, options.Name ?? Path.GetFileName(shot));
            File.Copy(shot, path, true);
            return new MediaFile(path);
        }

        static async Task<string> Choose(string title, string folder)
        {
            var files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).ToArray() : new string[0];
            var names = files.Select(Path.GetFileName).ToArray();
            var answer = await Application.Current.MainPage.DisplayActionSheet(title, "Cancel", null, names);
            var index = Array.IndexOf(names, answer);
            return index < 0 ? null : files[index];
        }
    }
}
