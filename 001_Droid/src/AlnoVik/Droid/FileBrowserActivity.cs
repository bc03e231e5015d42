/*
 * Hosts the file list fragment and turns the hardware Back key into folder navigation inside that
 * fragment instead of leaving the activity.
 */
using System;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;

using Fragment = Android.App.Fragment;
using Android.Support.V4.App;
using AlnoVik.Configuration;
using System.IO;
using AlnoVik.Droid.DependencyService.FileBrowser;



namespace AlnoVik.Droid
{
    [Activity(Label = "File Browser",
    Icon = "@drawable/icon",
    MainLauncher = false,
    ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class FileBrowserActivity : FragmentActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.activity_File_Browser);
        }
        /// <summary>
        /// Only Back is handled; every key, Back included, returns false and the base handler is
        /// never called. At the root "/" the fragment is refreshed with the value "Close", anywhere
        /// else with its own PreviousDir value.
        /// </summary>
        public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
        {
            if (e.KeyCode == Keycode.Back)
            {
                try
                {
                    // The cast expects the layout's Fragment_File_Browser_Display to hold a
                    // FileListFragment; if the lookup finds nothing, reading currentLocation
                    // throws and the exception is rethrown.
                    FileListFragment fragment = (FileListFragment)SupportFragmentManager.FindFragmentById(Resource.Id.Fragment_File_Browser_Display);
                    if (fragment.currentLocation == "/")
                    {
                        fragment.RefreshFilesList("Close");
                        return false;
                    }
                    else
                    {
                        fragment.RefreshFilesList(fragment.PreviousDir);
                        return false;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            return false;
        }
    }
}
