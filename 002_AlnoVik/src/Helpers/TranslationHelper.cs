namespace AlnoVik.Helpers
{
    public static class TranslationHelper
    {
        /// <summary>
        /// The resource text of a key built at run time, e.g. "ContingencyStatus_" + status.
        /// </summary>
        public static string Translate(string key)
        {
            return Localize.GetString(key, null);
        }
    }
}
