// Stand-in for Mono.Android's Android.OS, Android.Runtime and Android.Util namespaces: bundles, the
// device's storage (under the data folder $HOME/.alnovik), the process, the main looper with its
// synchronization context (so awaits come back to the main thread), unhandled exceptions, and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Android.OS
{
    public class Bundle
    {
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public void PutString(string key, string value) => values[key] = value;

        public string GetString(string key) => values.TryGetValue(key, out var v) ? v : null;
    }

    public static class Environment
    {
        public static string DirectoryDownloads => "Download";

        /// <summary>The device's storage: the data folder $HOME/.alnovik.</summary>
        public static Java.IO.File ExternalStorageDirectory =>
            new Java.IO.File(Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".alnovik"));

        public static Java.IO.File GetExternalStoragePublicDirectory(string type) =>
            new Java.IO.File(Path.Combine(ExternalStorageDirectory.AbsolutePath, type));
    }

    /// <summary>What the phone says about itself: the stand-in device, on Android 13.</summary>
    public static class Build
    {
        public static string Manufacturer => "AlnoVik";
        public static string Model => "Device";

        public static class VERSION
        {
            public static string Release => "13";
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Tiramisu = 33,
    }

    public static class Process
    {
        public static int MyPid() => System.Environment.ProcessId;

        /// <summary>Killing the app's own process ends the app (the device), nothing else.</summary>
        public static void KillProcess(int pid)
        {
            if (pid == MyPid())
                Android.App.ActivityThread.Kill();
        }
    }

    /// <summary>The main thread's message queue. The device runs it; Post and PostDelayed add work to it.</summary>
    public sealed class Looper
    {
        readonly Queue<Action> queue = new Queue<Action>();
        readonly HashSet<Timer> timers = new HashSet<Timer>();

        public static Looper MainLooper { get; } = new Looper();

        public Thread Thread { get; private set; }
        public bool IsCurrentThread => Thread == Thread.CurrentThread;

        /// <summary>Work items run so far.</summary>
        public long Handled { get; private set; }

        public int Pending
        {
            get { lock (queue) return queue.Count; }
        }

        /// <summary>Makes the calling thread the main thread, with a context that posts to this queue.</summary>
        public static void PrepareMainLooper()
        {
            MainLooper.Thread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new MainContext());
        }

        public void Post(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        public void PostDelayed(Action action, TimeSpan delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (timers) timers.Remove(timer);
                timer.Dispose();
                Post(action);
            });
            lock (timers) timers.Add(timer);
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Runs the next work item, waiting up to the timeout for one. An exception goes to
        /// AndroidEnvironment.UnhandledExceptionRaiser and, unhandled there, crashes the app.
        /// </summary>
        public bool RunOne(int timeoutMs)
        {
            Action action;
            lock (queue)
            {
                if (queue.Count == 0)
                    Monitor.Wait(queue, timeoutMs);
                if (queue.Count == 0)
                    return false;
                action = queue.Dequeue();
            }
            Run(action);
            Handled++;
            return true;
        }

        /// <summary>Runs work on the main thread now, with the queue's handling of exceptions.</summary>
        public void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e) when (Android.Runtime.AndroidEnvironment.Raise(e))
            {
            }
        }

        sealed class MainContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLooper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (MainLooper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    MainLooper.Post(() =>
                    {
                        try { d(state); }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            /// <summary>The device id is made once, when the phone is first used, and kept in its storage.</summary>
            public static string GetString(Android.Content.ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, ".android_id");
                if (!File.Exists(file))
                    File.WriteAllText(file, Guid.NewGuid().ToString("N").Substring(0, 16));
                return File.ReadAllText(file);
            }
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    public class RaiseThrowableEventArgs : EventArgs
    {
        public RaiseThrowableEventArgs(Exception e)
        {
            Exception = e;
        }

        public Exception Exception { get; }
        public bool Handled { get; set; }
    }

    public static class AndroidEnvironment
    {
        public static event EventHandler<RaiseThrowableEventArgs> UnhandledExceptionRaiser;

        /// <summary>Offers an exception no code caught; true when a handler marked it handled.</summary>
        internal static bool Raise(Exception e)
        {
            Console.Error.WriteLine("E/AndroidRuntime: " + e);
            var args = new RaiseThrowableEventArgs(e);
            UnhandledExceptionRaiser?.Invoke(null, args);
            return args.Handled;
        }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.Util
{
    /// <summary>The log goes to standard error (the device's logcat); standard output is its screen.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg)
        {
            Console.Error.WriteLine("D/" + tag + ": " + msg);
            return 0;
        }
    }
}
