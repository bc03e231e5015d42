/*
 * Android side of IGlobalMethods, registered with the Xamarin.Forms DependencyService. Each method
 * reads one device or app fact from Application.Context, Build or the current culture, or does one
 * app-wide action, and no state is kept between calls.
 */
using System.Globalization;
using Android.App;
using Android.Content;
using Android.Net.Wifi;
using Android.OS;
using Android.Provider;
using AlnoVik.DependencyServices.Global;
using AlnoVik.Droid.DependencyService.Global;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(GlobalMethods_Android))]

namespace AlnoVik.Droid.DependencyService.Global
{
    public class GlobalMethods_Android : IGlobalMethods
    {
        public void CloseApplication()
        {
            // FinishAffinity closes the current activity and every activity below it with the same
            // affinity, so the whole app stack goes.
            CrossCurrentActivity.Current.Activity.FinishAffinity();
        }

        /// <summary>
        /// Android has no badge of its own: the launcher counts the posted notifications.
        /// </summary>
        public void ResetNotificationBadge()
        {
            ((NotificationManager)Application.Context.GetSystemService(Context.NotificationService)).CancelAll();
        }

        public string GetDeviceId()
        {
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }

        public string GetMacAddress()
        {
            // On Android 6 and later the platform gives every app a fixed placeholder here instead
            // of the real address.
            return ((WifiManager)Application.Context.GetSystemService(Context.WifiService)).ConnectionInfo.MacAddress;
        }

        public string GetDeviceInfo()
        {
            return Build.Manufacturer + " " + Build.Model + " Android " + Build.VERSION.Release;
        }

        public string GetDeviceDateFormat()
        {
            // Comes from the .NET current culture, which Localize_Android sets, not from Android's
            // own date setting.
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
        }

        /// <summary>
        /// The manifest's versionName.
        /// </summary>
        public string GetAppVersion()
        {
            return Application.Context.PackageManager.GetPackageInfo(Application.Context.PackageName, 0).VersionName;
        }

        public int GetSDKVersion()
        {
            return (int)Build.VERSION.SdkInt;
        }
    }
}
