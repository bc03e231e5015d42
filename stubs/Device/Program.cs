// The phone: launches the Android head (assembly AlnoVik.Droid) as Android does, owns the main thread,
// and shows the app as text screens driven by commands on standard input, one a line:
//   type N TEXT | tap N | pick N I | refresh N | back | menu | answer TEXT | network off|on | push TEXT | quit
// After each command (and at start) it waits until the app settles (main queue idle, no HTTP request in
// flight, no intent service running, no background work queued), then prints the screen and a separator
// line; a screen printed for a command starts with "> COMMAND". A screen that changes later on its own is
// printed again.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;

static class Program
{
    public const string Separator = "-----";
    /// <summary>The screen channel. The app's own Console output goes to the log, as on a phone it
    /// goes to logcat.</summary>
    static TextWriter screenOut;
    /// <summary>The "> command" line the next screen starts with.</summary>
    static string header = "";

    static int Main()
    {
        screenOut = Console.Out;
        Console.SetOut(Console.Error);
        var data = Android.OS.Environment.ExternalStorageDirectory.AbsolutePath;
        foreach (var folder in new[] { "Download", "Gallery", "Camera", "Pictures" })
            Directory.CreateDirectory(Path.Combine(data, folder));
        Plugin.Media.CrossMedia.Device.GalleryFolder = Path.Combine(data, "Gallery");
        Plugin.Media.CrossMedia.Device.CameraFolder = Path.Combine(data, "Camera");
        Plugin.Media.CrossMedia.Device.PicturesFolder = Path.Combine(data, "Pictures");
        HttpWatch.Start();
        ActivityThread.Killed += () =>
        {
            // The notification shade outlives the app's process.
            screenOut.Write(header + "(app killed)\n" + string.Concat(NotificationManager.Posted.Select(p =>
                "notification " + p.Key + ": \"" + p.Value.ContentTitle + "\" " + p.Value.ContentText + "\n")) + Separator + "\n");
            System.Environment.Exit(0);
        };
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                input.Add(line);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();

        Looper.PrepareMainLooper();
        Looper.MainLooper.Post(Launch);
        var screen = new Screen();
        try
        {
            return Run(screen, input);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(e);
            screenOut.Write("(app crashed: " + e.GetType().Name + ": " + e.Message + ")\n" + Separator + "\n");
            return 1;
        }
    }

    /// <summary>Starts the app's process: its [Application] class, then the launcher activity.</summary>
    static void Launch()
    {
        var types = Assembly.Load("AlnoVik.Droid").GetTypes();
        var appType = types.FirstOrDefault(t => t.IsDefined(typeof(ApplicationAttribute)));
        var launcher = types.First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
        var app = appType == null ? new Android.App.Application() : (Android.App.Application)Activator.CreateInstance(appType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
        ActivityThread.Bind(app);
        app.StartActivity(launcher);
    }

    static int Run(Screen screen, BlockingCollection<string> input)
    {
        var looper = Looper.MainLooper;
        var quiet = Stopwatch.StartNew();
        var sinceRender = Stopwatch.StartNew();
        long renderedAt = -1;
        string last = null;
        var mustPrint = true;
        var launched = false;
        while (true)
        {
            if (looper.RunOne(20) || Synced(screen))
            {
                quiet.Restart();
                continue;
            }
            if (HttpWatch.InFlight > 0 || ActivityThread.RunningServices > 0 || ThreadPool.PendingWorkItemCount > 0)
                quiet.Restart();
            if (quiet.ElapsedMilliseconds < 150)
                continue;
            launched |= ActivityThread.Top != null;
            if (!launched)
                continue;
            if (mustPrint || looper.Handled != renderedAt || sinceRender.ElapsedMilliseconds > 500)
            {
                string text = null;
                looper.Run(() => text = screen.Render());
                renderedAt = looper.Handled;
                sinceRender.Restart();
                if (text != null && (mustPrint || text != last))
                {
                    screenOut.Write(header + text + Separator + "\n");
                    last = text;
                    header = "";
                    mustPrint = false;
                }
            }
            if (ActivityThread.Top == null)
                return 0;
            if (!input.TryTake(out var command))
            {
                if (input.IsCompleted)
                    return 0;
                continue;
            }
            if (command.Trim() == "quit")
                return 0;
            looper.Post(() => screen.Execute(command));
            header = "> " + command + "\n";
            mustPrint = true;
            quiet.Restart();
        }
    }

    /// <summary>Plays the renderers' part in Appearing/Disappearing; true when a page changed.</summary>
    static bool Synced(Screen screen)
    {
        var synced = false;
        Looper.MainLooper.Run(() => synced = screen.SyncPages());
        return synced;
    }

    /// <summary>Counts the HTTP requests in flight from the runtime's own diagnostic events.</summary>
    sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static int inFlight;
        static readonly List<IDisposable> subscriptions = new List<IDisposable>();

        public static int InFlight => Volatile.Read(ref inFlight);

        public static void Start() => subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(new HttpWatch()));

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                lock (subscriptions) subscriptions.Add(listener.Subscribe(this, (name, a, b) => true));
        }

        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref inFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref inFlight);
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
