// Stand-in for Xamarin.Android.Support.v4 (fragments, NotificationCompat), Xamarin.GooglePlayServices.Base
// and .Gcm (Play Services check, the GCM listener service), the framework's own resource ids, and the
// namespaces the head only imports.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android
{
    /// <summary>Ids of the framework's own resources.</summary>
    public static class Resource
    {
        public static class Layout
        {
            public const int SimpleListItem1 = 0x01090003;
        }
    }
}

namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
            SupportFragmentManager = new FragmentManager(this);
        }

        public FragmentManager SupportFragmentManager { get; }
    }

    public class FragmentManager
    {
        readonly List<Fragment> fragments = new List<Fragment>();
        readonly FragmentActivity activity;

        internal FragmentManager(FragmentActivity activity)
        {
            this.activity = activity;
        }

        public IList<Fragment> Fragments => fragments.AsReadOnly();

        public Fragment FindFragmentById(int id) => fragments.Find(f => f.Id == id);

        internal void Attach(Type type, int id)
        {
            var fragment = (Fragment)Activator.CreateInstance(type);
            fragment.Id = id;
            fragment.Activity = activity;
            fragments.Add(fragment);
            fragment.OnCreate(null);
        }
    }

    public class Fragment
    {
        public int Id { get; internal set; }

        public FragmentActivity Activity { get; internal set; }

        public virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }

    /// <summary>A fragment showing one list; the device shows its rows and delivers taps to OnListItemClick.</summary>
    public class ListFragment : Fragment
    {
        public Android.Widget.IListAdapter ListAdapter { get; set; }

        public virtual void OnListItemClick(Android.Widget.ListView l, Android.Views.View v, int position, long id)
        {
        }
    }

    public class NotificationCompat
    {
        public class Builder
        {
            readonly Android.App.Notification notification = new Android.App.Notification();

            public Builder(Context context)
            {
            }

            public Builder SetAutoCancel(bool autoCancel) => Set(n => n.AutoCancel = autoCancel);
            public Builder SetContentIntent(Android.App.PendingIntent intent) => Set(n => n.ContentIntent = intent);
            public Builder SetSmallIcon(int icon) => Set(n => n.SmallIcon = icon);
            public Builder SetContentTitle(string title) => Set(n => n.ContentTitle = title);
            public Builder SetContentText(string text) => Set(n => n.ContentText = text);
            /// <summary>
            /// Only the colour is kept, so onMs and offMs are dropped here, while Android's
            /// NotificationCompat.Builder also stores the light's on and off times.
            /// </summary>
            public Builder SetLights(int argb, int onMs, int offMs) => Set(n => n.LightArgb = argb);
            public Builder SetStyle(Style style) => Set(style.Apply);
            public Builder SetOngoing(bool ongoing) => Set(n => n.Ongoing = ongoing);
            /// <summary>
            /// Only whether a bar shows is kept here, set when indeterminate or when progress &lt;
            /// max, so a call with 0, 0 and false clears it; Android's builder also keeps the max
            /// and progress values.
            /// </summary>
            public Builder SetProgress(int max, int progress, bool indeterminate) => Set(n => n.InProgress = indeterminate || progress < max);

            public Android.App.Notification Build() => notification.Copy();

            Builder Set(Action<Android.App.Notification> set)
            {
                set(notification);
                return this;
            }
        }

        public abstract class Style
        {
            internal abstract void Apply(Android.App.Notification notification);
        }

        public class BigTextStyle : Style
        {
            string bigText;

            public BigTextStyle BigText(string text)
            {
                bigText = text;
                return this;
            }

            internal override void Apply(Android.App.Notification notification) => notification.BigText = bigText;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    /// <summary>The phone has Play Services.</summary>
    public class GoogleApiAvailability
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports Success whatever the context, while Play Services checks the device and
        /// can return other codes, such as a missing or outdated service.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => errorCode == ConnectionResult.ServiceMissing;

        /// <summary>
        /// Any code other than Success is named SERVICE_MISSING here, while Play Services names
        /// each code on its own.
        /// </summary>
        public string GetErrorString(int errorCode) => errorCode == ConnectionResult.Success ? "SUCCESS" : "SERVICE_MISSING";
    }
}

namespace Android.Gms.Gcm
{
    public class GcmListenerService : Android.App.Service
    {
        public virtual void OnMessageReceived(string from, Bundle data)
        {
        }
    }

    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }
}

namespace Android.Gms.Iid
{
    /// <summary>The app instance's identity; a token names the instance for a sender and scope.</summary>
    public class InstanceID
    {
        readonly string id;

        InstanceID(string id)
        {
            this.id = id;
        }

        /// <summary>The id is made once and kept in the app's files.</summary>
        public static InstanceID GetInstance(Context context)
        {
            var file = System.IO.Path.Combine(context.FilesDir.AbsolutePath, "instance_id");
            if (!System.IO.File.Exists(file))
                System.IO.File.WriteAllText(file, Guid.NewGuid().ToString("N"));
            return new InstanceID(System.IO.File.ReadAllText(file));
        }

        /// <summary>
        /// The token is built locally as id:scope:sender and the options are ignored, while Play
        /// Services returns an opaque token issued by its servers.
        /// </summary>
        public string GetToken(string authorizedEntity, string scope, Bundle options) => id + ":" + scope + ":" + authorizedEntity;
    }
}

// Namespaces the head imports without using a type from them.
namespace Android.Net
{
    public class Uri
    {
        readonly string uriString;

        Uri(string uriString)
        {
            this.uriString = uriString;
        }

        public static Uri Parse(string uriString) => new Uri(uriString);

        public static Uri FromFile(Java.IO.File file) => new Uri("file://" + file.AbsolutePath);

        public override string ToString() => uriString;
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager
    {
        public WifiInfo ConnectionInfo { get; } = new WifiInfo();
    }

    /// <summary>The machine's first network card stands for the phone's radio.</summary>
    public class WifiInfo
    {
        public string MacAddress
        {
            get
            {
                // Gives the machine's first non-loopback card with a six-byte address, while
                // Android since version 6 gives apps a fixed placeholder address instead of the
                // real one.
                var card = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                    .FirstOrDefault(n => n.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && n.GetPhysicalAddress().GetAddressBytes().Length == 6);
                var bytes = card?.GetPhysicalAddress().GetAddressBytes() ?? new byte[] { 2, 0, 0, 0, 0, 0 };
                return string.Join(":", bytes.Select(b => b.ToString("x2")));
            }
        }
    }
}

namespace Android.Media
{
    public class MediaScannerConnection
    {
    }
}

namespace Android.Webkit
{
    public class MimeTypeMap
    {
        static readonly Dictionary<string, string> types = new Dictionary<string, string>
        {
            ["pdf"] = "application/pdf", ["txt"] = "text/plain", ["csv"] = "text/csv", ["html"] = "text/html",
            ["jpg"] = "image/jpeg", ["jpeg"] = "image/jpeg", ["png"] = "image/png", ["gif"] = "image/gif",
            ["doc"] = "application/msword", ["docx"] = "application/vnd.openxmlformats-officedocument.wordprocessingml.document",
            ["xls"] = "application/vnd.ms-excel", ["xlsx"] = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            ["ppt"] = "application/vnd.ms-powerpoint", ["pptx"] = "application/vnd.openxmlformats-officedocument.presentationml.presentation",
            ["zip"] = "application/zip",
        };

        public static MimeTypeMap Singleton { get; } = new MimeTypeMap();

        public static string GetFileExtensionFromUrl(string url)
        {
            // Everything after the last dot is returned unless a '/' follows it, so a query or
            // fragment stays in the result, while Android's method strips them first.
            var dot = url.LastIndexOf('.');
            return dot < 0 || url.IndexOf('/', dot) >= 0 ? "" : url.Substring(dot + 1);
        }

        public string GetMimeTypeFromExtension(string extension) => types.TryGetValue(extension.ToLowerInvariant(), out var type) ? type : null;
    }
}

namespace Android.Support.V4.Content
{
    public class ContextCompat
    {
    }
}

namespace Java.Net
{
    public class URLConnection
    {
    }
}

namespace Java.Security.Cert
{
    public class X509Certificate
    {
    }
}

namespace Javax.Net.Ssl
{
    public class HttpsURLConnection
    {
    }
}

namespace ModernHttpClient
{
    public class NativeMessageHandler : System.Net.Http.HttpClientHandler
    {
    }
}
