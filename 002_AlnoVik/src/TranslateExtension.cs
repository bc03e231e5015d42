/*
 * Looks up localized strings in the app's resource set, both for XAML markup and for code. The
 * markup extension resolves its Text key with the culture the localization service reports when
 * the extension is built. The static helper uses a culture read once per process. A missing key
 * shows the key itself in markup, while the helper returns null.
 */
using AlnoVik.DependencyServices.Localization;
using AlnoVik.Resx;

namespace AlnoVik
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Resources;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    // Reference: http://codereview.stackexchange.com/questions/49508/implement-localizable-strings-with-xamarin-studio

    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        /// <summary>
        /// Fixed at construction, so a later culture change reaches only extensions built
        /// afterwards.
        /// </summary>
        private readonly CultureInfo ci;
        const string ResourceId = "AlnoVik.Resx.AppResources";

        public TranslateExtension()
        {
            this.ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            
            
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
                return "";


            ResourceManager resmgr = new ResourceManager(ResourceId, typeof(TranslateExtension).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(Text, ci);
            if (translation == null)
            {
                translation = Text;
            }
            return translation;
        }
    }

    public class Localize
    {
        public static string GetString(string key, string comment)
        {
              ResourceManager resmgr = new ResourceManager("AlnoVik.Resx.AppResources", typeof(Localize).GetTypeInfo().Assembly);
            var translation = resmgr.GetString(key,ci);
            return translation;
        }
        /// <summary>
        /// Read in the static constructor before first use, and kept for the rest of the process.
        /// </summary>
        static readonly CultureInfo ci;
        static Localize()
        {
            ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
        }
    }
}
