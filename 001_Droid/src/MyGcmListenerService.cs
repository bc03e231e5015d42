/*
 * Receives GCM push messages and shows each one's "message" value as a notification titled ATLAS.
 * The text "DropTables" instead drops the local offline tables, shows "ATLAS Data Removed" and
 * then kills the app's process.
 */
using System;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.OS;
using Android.Util;
using AlnoVik.DL.SQLite.Connection;
using AlnoVik.MvvM.Views;
using Xamarin.Forms;
using AlnoVik.Configuration;
using AlnoVik.DL.SQLite.Tables;
using AlnoVik.ServiceManager;

using AlnoVik.Enums;



using System.Linq;
using Resource = AlnoVik.Droid.Resource;


[Service(Exported = false, Name = "alnovik.alnovik.MyGcmListenerService"), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" }, Categories = new[] { "alnovik.alnovik" })]
public class MyGcmListenerService : GcmListenerService
{
    const string TAG = "MyGcmListenerService";

    public override void OnMessageReceived(string from, Bundle data)
    {
        var message = data.GetString("message");
        Log.Debug(TAG, "From:    " + from);
        Log.Debug(TAG, "Message: " + message);
        SendNotification(message);
    }

    public void SendNotification(string message)
    {
        var clearAndExit = false;
        if (message == "DropTables")
        {
            clearAndExit = true;
            message = "ATLAS Data Removed";
            AtlasOfflineDB.getInstance().DropTables();
        }

        // Both pending intents wrap an empty intent. Request codes 0 and 1 keep them distinct, and
        // CancelCurrent cancels any existing pending intent with code 0 before making the new one.
        var intent = new Intent();
        var pendingIntent = PendingIntent.GetActivity(this, 0, intent, PendingIntentFlags.CancelCurrent);
        var pendingIntentForAfter = PendingIntent.GetActivity(this, 1, intent, 0);



        // SetContentIntent is called twice; the builder keeps the last value, so a tap uses
        // pendingIntent.
        var notificationBuilder = new Android.Support.V4.App.NotificationCompat.Builder(this)
                                    .SetAutoCancel(true)
                                    .SetContentIntent(pendingIntentForAfter)
                                    .SetSmallIcon(Resource.Drawable.facebook1)
                                    .SetContentTitle("ATLAS")
                                    .SetContentText(message)
        .SetLights(Android.Graphics.Color.Blue, 600, 600)
        .SetStyle(new Android.Support.V4.App.NotificationCompat.BigTextStyle().BigText(message))
        .SetContentIntent(pendingIntent);

        var notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);

        var rnd = new Java.Util.Random();
        // NextInt(999) gives 0 to 998; a new notification whose id matches one still shown
        // replaces it.
        var MESSAGE_ID = rnd.NextInt(999);

        notificationManager.Notify(MESSAGE_ID, notificationBuilder.Build());

        // The process is killed only after Notify has posted the notice.
        if (clearAndExit)
        {
            Process.KillProcess(Process.MyPid());
        }
    }
}
