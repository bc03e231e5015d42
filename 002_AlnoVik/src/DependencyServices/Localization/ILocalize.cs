using System.Globalization;

namespace AlnoVik.DependencyServices.Localization
{
    /// <summary>
    /// Implemented per platform: the device culture, and setting the app's culture.
    /// </summary>
    public interface ILocalize
    {
        CultureInfo GetCurrentCultureInfo();
        void SetLocale();
        void SetCulture(string culture);
    }
}
