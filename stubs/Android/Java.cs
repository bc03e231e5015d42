// Stand-in for Mono.Android's Java.IO.File (a real file of the machine, with Java's semantics) and
// Java.Util.Random.
using System.IO;
using System.Linq;

namespace Java.IO
{
    public class File
    {
        readonly string path;

        public File(string pathname)
        {
            path = pathname;
        }

        /// <summary>An empty or relative path resolves against the process's current directory.</summary>
        public string AbsolutePath
        {
            get
            {
                var full = System.IO.Path.GetFullPath(path.Length == 0 ? "." : path);
                return full.Length > 1 ? full.TrimEnd('/') : full;
            }
        }

        public string Name => System.IO.Path.GetFileName(path);

        public bool IsDirectory => Directory.Exists(AbsolutePath);

        public bool Exists() => System.IO.File.Exists(AbsolutePath) || Directory.Exists(AbsolutePath);

        /// <summary>Creates this folder only; false when it exists already or its parent does not.</summary>
        public bool Mkdir()
        {
            var parent = System.IO.Path.GetDirectoryName(AbsolutePath);
            if (Exists() || parent == null || !Directory.Exists(parent))
                return false;
            try
            {
                Directory.CreateDirectory(AbsolutePath);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (System.UnauthorizedAccessException)
            {
                return false;
            }
        }

        public File[] ListFiles() =>
            IsDirectory ? Directory.EnumerateFileSystemEntries(AbsolutePath).OrderBy(e => e).Select(e => new File(e)).ToArray() : null;

        public override string ToString() => path;
    }
}

namespace Java.Util
{
    public class Locale
    {
        public Locale(string language, string country)
        {
            Language = language;
            Country = country;
        }

        public string Language { get; }
        public string Country { get; }

        /// <summary>The phone's language: the machine's, or US English when it has none.</summary>
        public static Locale Default
        {
            get
            {
                var parts = System.Globalization.CultureInfo.InstalledUICulture.Name.Split('-');
                return parts[0].Length == 0 ? new Locale("en", "US") : new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
        }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
    }

    public class Random
    {
        readonly System.Random random = new System.Random();

        public int NextInt(int n) => random.Next(n);
    }
}
