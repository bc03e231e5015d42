/*
 * Application-wide setup that runs before any activity or service. It registers the Android SQLite
 * implementation, sets a certificate check, routes unhandled exceptions to the "CRM" message and
 * tracks the current activity for the CurrentActivity plugin through lifecycle callbacks.
 */
using System;

using Android.App;
using Android.Runtime;
using Android.OS;
using Android.Net;
using System.Net.NetworkInformation;

using Plugin.CurrentActivity;
using Java.Security.Cert;
using Javax.Net.Ssl;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Acr.UserDialogs;
using AlnoVik.DependencyServices.LocalDB;
using AlnoVik.Droid.DependencyService.LocalDB;

namespace AlnoVik.Droid
{
    //You can specify additional application information in this attribute
    [Application]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android uses this handle constructor to create the managed object for the
        /// Java-side application.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          : base(handle, transer)
        {

        }
        public override void OnCreate()
        {
            base.OnCreate();
            // The services can run without MainActivity, and they use the database too.
            Xamarin.Forms.DependencyService.Register<ISQLite, SQLite_Android>();
            RegisterActivityLifecycleCallbacks(this);
            UserDialogs.Init(this);
            // Accepts a server certificate only when the SSL policy reported no errors, for
            // requests made through ServicePointManager.
            ServicePointManager.ServerCertificateValidationCallback =
                (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
            // Marking the Android exception Handled stops the runtime from treating it as fatal.
            // Both handlers then send the exception object as the sender of the "CRM" message.
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            // Each Forms view with a non-blank AutomationId gets that id copied to the native
            // view's ContentDescription.
            Xamarin.Forms.Forms.ViewInitialized += (sender, e) =>
            {
                if (!string.IsNullOrWhiteSpace(e.View.AutomationId))
                {
                    e.NativeView.ContentDescription = e.View.AutomationId;
                }
            };
		}

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Xamarin.Forms.MessagingCenter.Send<object>(e.ExceptionObject, "CRM");
        }

        private void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
        {
            e.Handled = true;
            Xamarin.Forms.MessagingCenter.Send<object>(e.Exception, "CRM");
        }

		public override void OnTerminate()
        {
            base.OnTerminate();
            UnregisterActivityLifecycleCallbacks(this);
        }

        /// <summary>
        /// Created, started and resumed each set the current activity. Paused, stopped and
        /// destroyed leave it unchanged, so it keeps the last activity that reached one of those
        /// three.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {

        }

        public void OnActivityPaused(Activity activity)
        {

        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {

        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {

        }
    }
}
