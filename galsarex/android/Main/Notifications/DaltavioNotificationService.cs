/*
 * Runs as an unbound Android service that keeps a NotificationReceiver registered on the
 * application context for the NotificationManagerAndroid.NotificationIntentId action while the
 * service lives. OnCreate registers the receiver, and OnDestroy unregisters it and drops the
 * reference.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;

using Android.Net;

namespace galsarex.android.Main.Notifications
{
    [Service]
    public class DaltavioNotificationService : Service
    {
        /// <summary>
        /// Static so that the static RegisterBroadcastReceiver and the instance OnDestroy share one
        /// receiver; each register call replaces it with a new instance.
        /// </summary>
        private static BroadcastReceiver notificationReceiver;
        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override void OnCreate()
        {
            Console.WriteLine("NotificationService - OnCreate called");
            RegisterBroadcastReceiver();
        }

        public override void OnDestroy()
        {
            Console.WriteLine("NotificationService - OnDestroyed called");
            global::Android.App.Application.Context.UnregisterReceiver(notificationReceiver);
            notificationReceiver = null;
        }

        public static void RegisterBroadcastReceiver()
        {
            notificationReceiver = new NotificationReceiver();
            IntentFilter notificationFilter = new IntentFilter(NotificationManagerAndroid.NotificationIntentId);
            global::Android.App.Application.Context.RegisterReceiver(notificationReceiver, notificationFilter);
		}
    }
}
