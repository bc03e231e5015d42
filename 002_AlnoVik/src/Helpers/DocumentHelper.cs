namespace AlnoVik.Helpers
{
    public static class DocumentHelper
    {
        static readonly string[] Units = { "B", "KB", "MB", "GB", "TB" };

        /// <summary>
        /// A size for people to read, e.g. 1536 gives "1.5 KB".
        /// </summary>
        public static string FormatBytes(double bytes)
        {
            int unit = 0;
            while (bytes >= 1024 && unit < Units.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            return bytes.ToString("0.##") + " " + Units[unit];
        }
    }
}
