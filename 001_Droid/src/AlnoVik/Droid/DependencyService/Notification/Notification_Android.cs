/*
 * Android side of INotification. Push registration fetches the GCM token in the background and
 * stores it on the server under Platform.Android. Every local-notification overload funnels into
 * Show, which builds one NotificationCompat notice and posts it under the given id, so a later
 * call with the same id replaces the earlier notice. Only the file overload attaches a tap action,
 * built from FileBrowser_Android.ViewIntent.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Gms.Iid;
using Android.Support.V4.App;
using AlnoVik.DependencyServices.Notification;
using AlnoVik.Droid.DependencyService.FileBrowser;
using AlnoVik.Droid.DependencyService.Notification;
using AlnoVik.Enums;
using AlnoVik.ServiceManager;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(Notification_Android))]

namespace AlnoVik.Droid.DependencyService.Notification
{
    public class Notification_Android : INotification
    {
        /// <summary>
        /// Needs Play Services (checked by MainActivity); the GCM token is fetched off the main
        /// thread and stored on the server for the current user.
        /// </summary>
        public void RegisterRemoteNotification()
        {
            // The cast gives null when the current activity is not MainActivity or there is none,
            // and registration is then skipped.
            var activity = CrossCurrentActivity.Current.Activity as MainActivity;
            if (activity == null || !activity.IsPlayServicesAvailable())
                return;
            // GetToken blocks on the network, so it runs on a pool thread. The task is not
            // awaited, so this method returns before the token is fetched or stored.
            Task.Run(() =>
            {
                var token = InstanceID.GetInstance(activity).GetToken(activity.PackageName, GoogleCloudMessaging.InstanceIdScope, null);
                return NotificationServiceManager.UpdateUserGCM_Token(CurrentUser.UserId, token, Platform.Android);
            });
        }

        public void LocalNotification(string title, string message, int notificationId, bool inProgress)
        {
            Show(title, message, notificationId, inProgress, null);
        }

        public void LocalNotification(string title, string message, int notificationId, string filePath)
        {
            // Using the notification id as the request code keeps one pending intent per notice;
            // UpdateCurrent refreshes an existing intent with the same code so it points at the
            // new file.
            Show(title, message, notificationId, false, PendingIntent.GetActivity(Application.Context, notificationId, FileBrowser_Android.ViewIntent(filePath), PendingIntentFlags.UpdateCurrent));
        }

        public void NotificationWOAttachment(string title, string woRef, int notificationId)
        {
            // The work-order reference is shown as the notice's text.
            Show(title, woRef, notificationId, false, null);
        }

        public void NotificationWOAttachment(string title, string woRef, int notificationId, bool inProgress)
        {
            Show(title, woRef, notificationId, inProgress, null);
        }

        /// <summary>
        /// Built as MyGcmListenerService builds its notices. An in-progress notice stays until the
        /// result notice with the same id replaces it.
        /// </summary>
        static void Show(string title, string text, int id, bool inProgress, PendingIntent open)
        {
            var context = Application.Context;
            var builder = new NotificationCompat.Builder(context)
                .SetAutoCancel(true)
                .SetSmallIcon(Resource.Drawable.facebook1)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetLights(Android.Graphics.Color.Blue, 600, 600)
                .SetStyle(new NotificationCompat.BigTextStyle().BigText(text));
            // Progress (0, 0, true) draws an indeterminate bar, and the ongoing flag keeps the
            // user from swiping the notice away.
            if (inProgress)
                builder.SetProgress(0, 0, true).SetOngoing(true);
            // Only the file overload passes an intent; the other notices do nothing when tapped.
            if (open != null)
                builder.SetContentIntent(open);
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(id, builder.Build());
        }
    }
}
