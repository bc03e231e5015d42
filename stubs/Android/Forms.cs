// Stand-in for the Android side of Xamarin.Forms (the package's MonoAndroid Xamarin.Forms.Platform.Android
// assembly) and for Plugin.CurrentActivity. Forms.Init installs a headless platform: the main thread is
// Looper.MainLooper, no renderer draws anything (the device reads the pages instead).
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly ConditionalWeakTable<VisualElement, Android.Views.View> nativeViews = new ConditionalWeakTable<VisualElement, Android.Views.View>();

        public static bool IsInitialized { get; private set; }

        public static Context Context { get; private set; }

        public static event EventHandler<ViewInitializedEventArgs> ViewInitialized;

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            // The head and what it references are loaded now, so DependencyService finds their
            // [assembly: Dependency] registrations among the loaded assemblies.
            foreach (var reference in activity.GetType().Assembly.GetReferencedAssemblies())
                Assembly.Load(reference);
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is fixed to Phone here. Xamarin.Forms on Android picks Tablet on large
            // screens.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            IsInitialized = true;
        }

        /// <summary>The native view of a Forms element, made (and announced) the first time it is shown.</summary>
        public static Android.Views.View GetNativeView(VisualElement view) =>
            nativeViews.GetValue(view, v =>
            {
                var native = new Android.Views.View();
                ViewInitialized?.Invoke(v, new ViewInitializedEventArgs { View = v, NativeView = native });
                return native;
            });

        sealed class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            /// <summary>
            /// Always Light here. Xamarin.Forms on Android reads the theme from the device's
            /// night-mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public Ticker CreateTicker() => new HeadlessTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

            public string GetMD5Hash(string input) => GetHash(input);

            /// <summary>Android's sizes, in scaled pixels.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default:
                        return typeof(InputView).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                using (var client = new HttpClient())
                    return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
            }

            /// <summary>
            /// Throws here. Xamarin.Forms on Android returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            public void OpenUriAction(Uri uri) =>
                Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())).AddFlags(ActivityFlags.NewTask));

            public void StartTimer(TimeSpan interval, Func<bool> callback) =>
                Looper.MainLooper.PostDelayed(() =>
                {
                    if (callback())
                        StartTimer(interval, callback);
                }, interval);

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Every view measures as zero here. Xamarin.Forms measures the native view of the
            /// element's renderer.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);
        }

        /// <summary>No frames are drawn, so animations end at once.</summary>
        sealed class HeadlessTicker : Ticker
        {
            public override bool SystemEnabled => false;

            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed phone sizes here. Xamarin.Forms reads them from the display metrics.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }
    }

    public class ViewInitializedEventArgs : EventArgs
    {
        public Android.Views.View NativeView { get; internal set; }
        public VisualElement View { get; internal set; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>Hosts a Forms application: start, sleep and resume follow the activity's lifecycle.</summary>
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        Application application;
        bool started;

        protected void LoadApplication(Application application)
        {
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Xamarin.Forms.Application.SetCurrentApplication(application);
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (application == null)
                return;
            if (started)
                application.SendResume();
            else
                application.SendStart();
            started = true;
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        /// <summary>
        /// An open flyout closes first (the drawer takes back); then the top modal page, or else the
        /// main page, may handle back; unhandled, the activity finishes.
        /// </summary>
        public override void OnBackPressed()
        {
            var modals = application?.NavigationProxy.ModalStack;
            var root = modals?.Count > 0 ? modals.Last() : application?.MainPage;
            for (var page = root; page != null; page = (page as IPageContainer<Page>)?.CurrentPage ?? (page as FlyoutPage)?.Detail)
            {
                if (page is FlyoutPage flyout && flyout.IsPresented)
                {
                    flyout.IsPresented = false;
                    return;
                }
            }
            if (root != null && root.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        global::Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        sealed class CurrentActivityImplementation : ICurrentActivity
        {
            /// <summary>
            /// A plain property that nothing sets. The plugin itself tracks the current activity
            /// through activity lifecycle callbacks once it is initialised.
            /// </summary>
            public global::Android.App.Activity Activity { get; set; }
        }
    }
}
