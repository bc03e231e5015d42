using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using AlnoVik.ApiServer;
using SQLite;

namespace AlnoVik.Tests
{
    /// <summary>
    /// The app on the phone: starts the device (stubs/Device) as a child process with a fresh HOME (or the
    /// HOME of an earlier phone, to start the app again on the same data) and the given API address,
    /// and drives it through its text screens.
    /// </summary>
    /// <summary>A data folder that outlives one phone, so the app can be started again on the same data.</summary>
    public sealed class PhoneHome : IDisposable
    {
        public string Path { get; } = Directory.CreateTempSubdirectory("alnovik-phone-").FullName;

        public static implicit operator string(PhoneHome home) => home.Path;

        public void Dispose() => Directory.Delete(Path, true);
    }

    public sealed class Phone : IDisposable
    {
        const string Separator = "-----";
        readonly Process process;
        readonly BlockingCollection<string> screens = new BlockingCollection<string>();
        readonly StringBuilder log = new StringBuilder();
        readonly bool ownHome;

        public Phone(string apiUrl, string home = null)
        {
            ownHome = home == null;
            Home = home ?? Directory.CreateTempSubdirectory("alnovik-phone-").FullName;
            var device = typeof(Phone).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "DeviceDll").Value;
            var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet", "\"" + device + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.Environment["HOME"] = Home;
            start.Environment["ALNOVIK_API_URL"] = apiUrl;
            process = Process.Start(start);
            process.ErrorDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginErrorReadLine();
            new System.Threading.Thread(ReadScreens) { IsBackground = true }.Start();
            Screen = Next(60000);
        }

        /// <summary>A phone on which a technician has logged in and sees the work-order list.</summary>
        public static Phone SignedIn(string apiUrl, string mail = "tech1@alnovik.test", string home = null, bool rememberMe = false)
        {
            var phone = new Phone(apiUrl, home);
            if (rememberMe)
                phone.Tap("switch off");
            phone.Type("Username", mail);
            phone.Type("Password", "Passw0rd!");
            phone.Tap("button \"LOGIN\"");
            phone.WaitFor("(WorkOrderListPage)");
            return phone;
        }

        /// <summary>A signed-in phone whose server stopped once <paramref name="loaded"/> showed.</summary>
        public static async Task<Phone> SignedInThenServerStopped(string loaded = "(WorkOrderListPage)")
        {
            await using var server = await ApiServerHost.StartAsync();
            var phone = SignedIn(server.Url);
            phone.WaitFor(loaded);
            return phone;
        }

        /// <summary>The rows of one of the app's tables on the phone, read while the app runs.</summary>
        public List<T> Local<T>() where T : new()
        {
            using var db = Database();
            return db.Table<T>().ToList();
        }

        /// <summary>How many rows of a table of the phone's database fit a condition.</summary>
        public long Rows(string table, string where = "1", params object[] args)
        {
            using var db = Database();
            return db.ExecuteScalar<long>("select count(*) from " + table + " where " + where, args);
        }

        SQLiteConnection Database() => new SQLiteConnection(Path.Combine(Home, ".alnovik", "files", "AlnoVik.db3"), SQLiteOpenFlags.ReadOnly);

        /// <summary>The device's data folder is Home/.alnovik.</summary>
        public string Home { get; }

        /// <summary>The last screen the device printed.</summary>
        public string Screen { get; private set; }

        void ReadScreens()
        {
            var screen = new StringBuilder();
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null)
            {
                if (line == Separator)
                {
                    screens.Add(screen.ToString());
                    screen.Clear();
                }
                else
                    screen.AppendLine(line);
            }
            screens.CompleteAdding();
        }

        string Next(int timeoutMs)
        {
            try
            {
                if (screens.TryTake(out var screen, timeoutMs))
                    return screen;
            }
            catch (InvalidOperationException)
            {
            }
            string tail;
            lock (log) tail = log.ToString();
            throw new TimeoutException((screens.IsCompleted ? "The device has ended." : "No screen in time.") +
                "\nLast screen:\n" + Screen + "\nDevice log:\n" + tail.Substring(Math.Max(0, tail.Length - 4000)));
        }

        /// <summary>Sends a command and returns the settled screen that answers it.</summary>
        public string Do(string command, int timeoutMs = 60000)
        {
            process.StandardInput.WriteLine(command);
            var header = "> " + command + Environment.NewLine;
            var watch = Stopwatch.StartNew();
            string screen;
            do
                screen = Next(Math.Max(1, timeoutMs - (int)watch.ElapsedMilliseconds));
            while (!screen.StartsWith(header));
            return Screen = screen.Substring(header.Length);
        }

        public string WaitFor(string text, int timeoutMs = 60000) => WaitFor(s => s.Contains(text), timeoutMs);

        /// <summary>Returns the first screen, the current one included, that fits.</summary>
        public string WaitFor(Func<string, bool> fits, int timeoutMs = 60000)
        {
            var watch = Stopwatch.StartNew();
            while (!fits(Screen))
            {
                var screen = Next(Math.Max(1, timeoutMs - (int)watch.ElapsedMilliseconds));
                Screen = screen.StartsWith("> ") ? screen.Substring(screen.IndexOf('\n') + 1) : screen;
            }
            return Screen;
        }

        /// <summary>
        /// The number of the element a text belongs to: the nearest number before it on its line, or
        /// else the first number on the lines after it (a label above an entry).
        /// </summary>
        public int Number(string label)
        {
            var lines = Screen.Split('\n');
            for (var i = 0; i < lines.Length; i++)
            {
                var at = lines[i].IndexOf(label, StringComparison.Ordinal);
                if (at < 0)
                    continue;
                var before = Regex.Matches(lines[i], @"\[(\d+)\] ").Where(m => m.Index < at).LastOrDefault();
                var after = lines.Skip(i + 1).Select(l => Regex.Match(l, @"\[(\d+)\] ")).FirstOrDefault(m => m.Success);
                var found = before ?? after;
                if (found != null)
                    return int.Parse(found.Groups[1].Value);
            }
            throw new ArgumentException("Nothing to touch for \"" + label + "\" on the screen:\n" + Screen);
        }

        public string Tap(string label) => Do("tap " + Number(label));

        public string Type(string placeholderOrLabel, string text) => Do("type " + Number(placeholderOrLabel) + " " + text);

        public string Answer(string text) => Do("answer " + text);

        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                {
                    process.StandardInput.WriteLine("quit");
                    if (!process.WaitForExit(5000))
                        process.Kill(true);
                }
            }
            catch (IOException)
            {
            }
            process.Dispose();
            try
            {
                if (ownHome)
                    Directory.Delete(Home, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
