/*
 * Main Xamarin.Forms host activity, locked to portrait: it initialises Forms and the dialog
 * plugin, colours the action bar and loads the shared App, and it can also check whether Google
 * Play Services is present.
 */
using Android.App;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AlnoVik.DL.SQLite;
using System;
using Xamarin.Forms;
using Android.OS;

using Android.Support.V4.App;
using Android.Support.V4.Content;
using Fragment = Android.Support.V4.App.Fragment;

using Environment = Android.OS.Environment;

using Android.Content;
using Android.Gms.Common;
using Android.Util;
using AlnoVik.DL.SQLite.Connection;
using Xamarin.Forms.Platform.Android;
using Acr.UserDialogs;
using Plugin.CurrentActivity;

namespace AlnoVik.Droid
{
    [Activity(Theme = "@style/MainActivityTheme", MainLauncher = false, ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize, ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : FormsApplicationActivity
    {
        protected override void OnCreate(Bundle bundle)
        {

            base.OnCreate(bundle);

            // Forms.Init has to come before LoadApplication below, which builds the shared App;
            // UserDialogs is given this activity as its context.
            Forms.Init(this, bundle);
            UserDialogs.Init(this);

            // The parsed hex colour replaces the theme's action bar background.
            this.ActionBar.SetBackgroundDrawable(new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.ParseColor("#4080B0")));
            LoadApplication(new App());
           
        }



        /// <summary>
        /// Returns true only for ConnectionResult.Success. For a user-resolvable error it just logs
        /// the error text; for any other failure it logs and finishes this activity, and both of
        /// those cases return false.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode =  GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                    Log.Debug("", GoogleApiAvailability.Instance.GetErrorString(resultCode));
                else
                {
                    Log.Debug("", "Sorry, this device is not supported");
                    Finish();
                }
                return false;
            }
            else
            {
                Log.Debug("", "Google Play Services is available.");
                return true;
            }
        }
    }
}
