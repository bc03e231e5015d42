// Stand-in for Mono.Android's Android.App namespace (activities, the application, services, notifications,
// the manifest attributes), plus ActivityThread, the phone's side of the app process: it starts activities
// and services the way Android does, on the main looper, and keeps the back stack the device shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        bool backTracking;

        public Intent Intent { get; set; }
        public Application Application => ActivityThread.Application;
        public ActionBar ActionBar { get; } = new ActionBar();
        public bool IsFinishing { get; internal set; }

        string title;

        public string Title
        {
            get => title ?? GetType().GetCustomAttribute<ActivityAttribute>()?.Label ?? GetType().Name;
            set => title = value;
        }

        protected internal virtual void OnCreate(Bundle savedInstanceState) =>
            Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected internal virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected internal virtual void OnRestart() { }
        protected internal virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected internal virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected internal virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected internal virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));

        public virtual void SetContentView(int layoutResID)
        {
            LayoutInflater.Inflate(this, layoutResID);
        }

        /// <summary>Back is tracked on key down and becomes OnBackPressed on key up, as in Activity.</summary>
        public virtual bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back)
                return false;
            backTracking = true;
            return true;
        }

        public virtual bool OnKeyUp([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (keyCode != Keycode.Back || !backTracking)
                return false;
            backTracking = false;
            OnBackPressed();
            return true;
        }

        public virtual void OnBackPressed() => Finish();

        public void Finish() => ActivityThread.Finish(this);

        /// <summary>
        /// Finishes every activity on the back stack. Android's FinishAffinity finishes only this
        /// activity and those below it in its task that share its affinity.
        /// </summary>
        public void FinishAffinity()
        {
            foreach (var activity in ActivityThread.Activities)
                activity.Finish();
        }
    }

    public class ActionBar
    {
        public Drawable Background { get; private set; }

        public void SetBackgroundDrawable(Drawable d) => Background = d;
    }

    /// <summary>
    /// The phone's browser, maps app and viewers of the common file types: what an implicit
    /// ACTION_VIEW intent opens (a local file only when its type is known).
    /// </summary>
    public sealed class ViewerActivity : Activity
    {
    }

    public class Application : Context
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application()
        {
        }

        /// <summary>
        /// Both arguments are ignored here. In Mono.Android this constructor wraps an existing Java
        /// object handle.
        /// </summary>
        public Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public static Context Context => ActivityThread.Application;

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            foreach (var c in callbacks.ToArray())
                call(c);
        }

        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }
    }

    public class Service : Context
    {
        public virtual void OnCreate()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>Handles each started intent in turn on its own worker thread, then stops.</summary>
    public abstract class IntentService : Service
    {
        protected internal abstract void OnHandleIntent(Intent intent);
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000,
    }

    public class PendingIntent
    {
        PendingIntent(Context context, Intent intent)
        {
            Context = context;
            Intent = intent;
        }

        public Context Context { get; }
        public Intent Intent { get; }

        /// <summary>
        /// The request code and flags are ignored, so each call gives a new PendingIntent. Android
        /// returns the existing one for an equal intent and request code, and UpdateCurrent or
        /// CancelCurrent then update or replace it.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) =>
            new PendingIntent(context, intent);

        /// <summary>The system sends it: an intent that no activity handles starts nothing.</summary>
        public void Send()
        {
            try
            {
                Context.StartActivity(Intent);
            }
            catch (Android.Content.ActivityNotFoundException)
            {
            }
        }
    }

    public class Notification
    {
        public string ContentTitle { get; internal set; }
        public string ContentText { get; internal set; }
        public string BigText { get; internal set; }
        public int SmallIcon { get; internal set; }
        public bool AutoCancel { get; internal set; }
        public bool Ongoing { get; internal set; }
        public bool InProgress { get; internal set; }
        public int LightArgb { get; internal set; }
        public PendingIntent ContentIntent { get; internal set; }

        internal Notification Copy() => (Notification)MemberwiseClone();
    }

    /// <summary>The notification shade: what is posted stays until cancelled; the device shows it.</summary>
    public class NotificationManager
    {
        internal static readonly NotificationManager Instance = new NotificationManager();
        static readonly SortedDictionary<int, Notification> posted = new SortedDictionary<int, Notification>();

        public static KeyValuePair<int, Notification>[] Posted
        {
            get { lock (posted) return posted.ToArray(); }
        }

        public void Notify(int id, Notification notification)
        {
            // The object itself is stored, so later changes to it show in Posted. Android copies a
            // notification when it is posted.
            lock (posted) posted[id] = notification;
        }

        public void Cancel(int id)
        {
            lock (posted) posted.Remove(id);
        }

        public void CancelAll()
        {
            lock (posted) posted.Clear();
        }
    }

    public class Fragment
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
        public string[] Categories { get; set; }
    }

    /// <summary>
    /// The app process as Android runs it: activity starts, finishes and service starts all happen on
    /// the main looper, with the lifecycle calls in Android's order.
    /// </summary>
    public static class ActivityThread
    {
        static readonly List<Activity> stack = new List<Activity>();
        static readonly Dictionary<Type, Service> services = new Dictionary<Type, Service>();
        static int runningServices;

        public static Application Application { get; private set; }

        /// <summary>The back stack, bottom first.</summary>
        public static Activity[] Activities
        {
            get { lock (stack) return stack.ToArray(); }
        }

        public static Activity Top => Activities.LastOrDefault();

        /// <summary>Intents started and not yet handled by their service.</summary>
        public static int RunningServices => Volatile.Read(ref runningServices);

        /// <summary>Raised when the app's process is killed; without a handler the process exits.</summary>
        public static event Action Killed;

        public static void Bind(Application application)
        {
            Application = application;
            application.OnCreate();
        }

        internal static void StartActivity(Intent intent)
        {
            var type = intent.Component;
            // Only ACTION_VIEW intents with data resolve implicitly here, to ViewerActivity.
            // Android would also match activities declared with IntentFilterAttribute and those of
            // other installed apps, so here any other implicit intent throws
            // ActivityNotFoundException.
            if (type == null && intent.Action == Intent.ActionView && intent.Data != null && (intent.Type != null || !intent.Data.ToString().StartsWith("file:")))
                type = typeof(ViewerActivity);
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
                throw new ActivityNotFoundException("No Activity found to handle " + intent);
            Looper.MainLooper.Post(() => Launch(type, intent));
        }

        static void Launch(Type type, Intent intent)
        {
            var previous = Top;
            previous?.OnPause();
            var activity = (Activity)Activator.CreateInstance(type);
            activity.Intent = intent;
            lock (stack) stack.Add(activity);
            activity.OnCreate(null);
            activity.OnStart();
            activity.OnResume();
            if (previous == null)
                return;
            previous.OnStop();
            if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                previous.Finish();
        }

        internal static void Finish(Activity activity)
        {
            if (activity.IsFinishing)
                return;
            activity.IsFinishing = true;
            Looper.MainLooper.Post(() =>
            {
                var wasTop = Top == activity;
                if (wasTop)
                    activity.OnPause();
                lock (stack) stack.Remove(activity);
                var next = Top;
                if (wasTop && next != null)
                {
                    next.OnRestart();
                    next.OnStart();
                    next.OnResume();
                }
                if (wasTop)
                    activity.OnStop();
                activity.OnDestroy();
            });
        }

        /// <summary>The hardware back key, delivered to the activity on top.</summary>
        public static void PressBack()
        {
            var top = Top;
            if (top == null)
                return;
            top.OnKeyDown(Keycode.Back, new KeyEvent(KeyEventActions.Down, Keycode.Back));
            top.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
        }

        internal static void StartService(Intent intent)
        {
            Interlocked.Increment(ref runningServices);
            Looper.MainLooper.Post(() =>
            {
                var type = intent.Component;
                if (!services.TryGetValue(type, out var service))
                {
                    services[type] = service = (Service)Activator.CreateInstance(type);
                    service.OnCreate();
                }
                // A service that is not an IntentService gets only OnCreate on its first start,
                // and its start counts as handled at once. Android also calls OnStartCommand for
                // each start.
                if (service is IntentService worker)
                    Work.Enqueue(worker, intent);
                else
                    Interlocked.Decrement(ref runningServices);
            });
        }

        class Work
        {
            static readonly Dictionary<IntentService, Queue<Intent>> queues = new Dictionary<IntentService, Queue<Intent>>();

            public static void Enqueue(IntentService service, Intent intent)
            {
                lock (queues)
                {
                    if (queues.TryGetValue(service, out var queue))
                    {
                        queue.Enqueue(intent);
                        return;
                    }
                    queues[service] = new Queue<Intent>(new[] { intent });
                }
                new Thread(() => Run(service)) { IsBackground = true, Name = "IntentService[" + service.GetType().Name + "]" }.Start();
            }

            static void Run(IntentService service)
            {
                while (true)
                {
                    Intent intent;
                    lock (queues)
                    {
                        var queue = queues[service];
                        if (queue.Count == 0)
                        {
                            queues.Remove(service);
                            break;
                        }
                        intent = queue.Dequeue();
                    }
                    try
                    {
                        service.OnHandleIntent(intent);
                    }
                    catch (Exception e) when (AndroidEnvironment.Raise(e))
                    {
                    }
                    finally
                    {
                        Interlocked.Decrement(ref runningServices);
                    }
                }
                Looper.MainLooper.Post(() =>
                {
                    lock (queues)
                        if (queues.ContainsKey(service))
                            return;
                    services.Remove(service.GetType());
                    service.OnDestroy();
                });
            }
        }

        internal static void Kill()
        {
            var killed = Killed;
            if (killed != null)
                killed();
            else
                System.Environment.Exit(0);
        }
    }
}
