// Stand-in for Mono.Android's Android.Content and Android.Content.PM namespaces: contexts, intents and
// the manifest enums. Starting an activity or a service goes through ActivityThread, as on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";
        public const string WifiService = "wifi";
        static readonly System.Xml.Linq.XNamespace android = "http://schemas.android.com/apk/res/android";

        /// <summary>The app's private files folder, under the device's data folder.</summary>
        public Java.IO.File FilesDir
        {
            get
            {
                // Android keeps the private files folder in internal storage, apart from external
                // storage. Here it is a files folder under ExternalStorageDirectory, created again
                // on each read.
                var dir = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "files");
                Directory.CreateDirectory(dir);
                return new Java.IO.File(dir);
            }
        }

        /// <summary>
        /// Only the notification and wifi names give a service, and the wifi name gives a new
        /// manager on each call. Android also serves its other system services by name.
        /// </summary>
        public virtual object GetSystemService(string name) =>
            name == NotificationService ? NotificationManager.Instance : name == WifiService ? new Android.Net.Wifi.WifiManager() : (object)null;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        /// <summary>The app's manifest, packed into the app's assembly as AndroidManifest.xml.</summary>
        internal static System.Xml.Linq.XElement Manifest
        {
            get
            {
                using (var xml = ActivityThread.Application.GetType().Assembly.GetManifestResourceStream("AndroidManifest.xml"))
                    return System.Xml.Linq.XElement.Load(xml);
            }
        }

        public string PackageName => (string)Manifest.Attribute("package");

        public Android.Content.PM.PackageManager PackageManager { get; } = new Android.Content.PM.PackageManager();

        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        public virtual void StartActivity(Intent intent) => ActivityThread.StartActivity(intent);

        public virtual void StartService(Intent service) => ActivityThread.StartService(service);
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NewTask = 0x10000000,
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Dictionary<string, int> extras = new Dictionary<string, int>();

        public Intent()
        {
        }

        public Intent(Context packageContext, Type type)
        {
            Component = type;
        }

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }

        /// <summary>The activity or service class the intent names, if it names one.</summary>
        public Type Component { get; }

        public Intent PutExtra(string name, int value)
        {
            extras[name] = value;
            return this;
        }

        public int GetIntExtra(string name, int defaultValue) =>
            extras.TryGetValue(name, out var v) ? v : defaultValue;

        public Intent SetDataAndType(Android.Net.Uri data, string type)
        {
            Data = data;
            Type = type;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            Flags |= flags;
            return this;
        }

        public override string ToString() =>
            "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "") +
            (Type != null ? "typ=" + Type + " " : "") + (Component != null ? "cmp=" + Component.FullName + " " : "") + "}";
    }

    public class ContentResolver
    {
    }

    public class ActivityNotFoundException : Exception
    {
        public ActivityNotFoundException(string message) : base(message)
        {
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x0080,
        ScreenSize = 0x0400,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum PackageInfoFlags
    {
        None = 0,
    }

    public class PackageInfo
    {
        public string VersionName { get; internal set; }
    }

    public class PackageManager
    {
        /// <summary>Only the app's own package is installed.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            var manifest = Android.Content.Context.Manifest;
            if ((string)manifest.Attribute("package") != packageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo { VersionName = (string)manifest.Attribute(System.Xml.Linq.XNamespace.Get("http://schemas.android.com/apk/res/android") + "versionName") };
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
