using Android.App;
using Android.Content;
using AlnoVik.DependencyServices.Maps;
using AlnoVik.Droid.DependencyService.Maps;

[assembly: Xamarin.Forms.Dependency(typeof(SiteMapping_Android))]

namespace AlnoVik.Droid.DependencyService.Maps
{
    public class SiteMapping_Android : ISiteMapping
    {
        /// <summary>
        /// Opens the maps app at the position; throws ActivityNotFoundException when there is none.
        /// </summary>
        public void ShowOnMap(string latitude, string longitude)
        {
            var position = latitude + "," + longitude;
            Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse("geo:" + position + "?q=" + position)).AddFlags(ActivityFlags.NewTask));
        }
    }
}
