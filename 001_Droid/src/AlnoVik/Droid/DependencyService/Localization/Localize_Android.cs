using System.Globalization;
using System.Threading;
using AlnoVik.DependencyServices.Localization;
using AlnoVik.Droid.DependencyService.Localization;

[assembly: Xamarin.Forms.Dependency(typeof(Localize_Android))]

namespace AlnoVik.Droid.DependencyService.Localization
{
    public class Localize_Android : ILocalize
    {
        /// <summary>
        /// The phone's locale ("en_US" is "en-US"); a region .NET does not know falls back to the
        /// language alone.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            var locale = Java.Util.Locale.Default;
            try
            {
                return new CultureInfo(locale.ToString().Replace("_", "-"));
            }
            catch (CultureNotFoundException)
            {
                return new CultureInfo(locale.Language);
            }
        }

        public void SetLocale()
        {
            Set(GetCurrentCultureInfo());
        }

        public void SetCulture(string culture)
        {
            Set(new CultureInfo(culture));
        }

        /// <summary>
        /// The culture of the whole app: the calling thread and every thread after it.
        /// </summary>
        static void Set(CultureInfo culture)
        {
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
