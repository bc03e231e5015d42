/*
 * Launcher activity shown with the splash theme. It initialises Forms if needed and starts
 * MainActivity, and NoHistory keeps it off the back stack, so Back from MainActivity does not
 * return here.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Xamarin.Forms;

namespace AlnoVik.Droid
{
    [Activity(Theme = "@style/Theme.Splash", MainLauncher = true, NoHistory = true, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class SplashActivity : Activity
    {

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);


            if (!Forms.IsInitialized)
            {
                Forms.Init(this, bundle);
            }

            //indicate we're done initializing and to start the main MainActivity. 
            StartActivity(typeof(MainActivity));
        }
    }
}
