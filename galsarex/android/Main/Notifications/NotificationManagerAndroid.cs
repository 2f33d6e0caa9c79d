/*
 * Schedules the app's local notifications on Android as exact wake-up alarms that broadcast an
 * intent. SetupNotifications fetches the sorted list from the shared base class and compares it
 * with the notifications already scheduled. It then cancels the ones the comparison returns for
 * cancelling and schedules the new ones. Each scheduled notification is kept in two concurrent
 * dictionaries: pendingIntents maps it to the PendingIntent needed to cancel its alarm, and
 * pendingNotifications records that it was scheduled. A NotificationReceiver is registered on the
 * application context the first time an alarm is set.
 */
using Android.App;
using Android.Content;
using Xamarin.Forms;
using System.Diagnostics;
using common.Core;
using System;
using System.Collections.Concurrent;
using Android.OS;
using System.Collections.Generic;
using common.Tools;
using galsarex.translation;

namespace galsarex.android.Main.Notifications
{
    class NotificationManagerAndroid : common.Core.NotificationManager
    {
        /// <summary>
        /// Holds the exact PendingIntent handed to AlarmManager for each notification; cancelling
        /// needs that same intent, so an entry must stay here until its alarm is cancelled.
        /// </summary>
        private ConcurrentDictionary<NotificationObject, PendingIntent> pendingIntents 
            = new ConcurrentDictionary<NotificationObject, PendingIntent>();

        //Used to avoid sending the same noteification twice
        private ConcurrentDictionary<NotificationObject, byte> pendingNotifications 
            = new ConcurrentDictionary<NotificationObject, byte>();

        public static string PRIMARY_CHANNEL = "Activity_Notifications";

        public static readonly string NotificationIntentId = "galsarex.android.notifiation.intent.id";
        public static readonly string ProfileIdKey = "galsarex.android.profileIdKey";
        public static readonly string TitleKey = "galsarex.android.titleKey";
        public static readonly string TextKey = "galsarex.android.textKey";
        public static readonly string ObjectIdKey = "galsarex.android.objectIdKey";
        public static readonly string NotificationTypeKey ="galsarex.android.NotificationTypeKey";
        public const int ID = 1;
        public const int QUESTION_ID = 2;

        /// <summary>
        /// Incremented before each broadcast PendingIntent is built, so each alarm gets its own
        /// request code, starting at 1002. With CancelCurrent, reusing a code for the same action
        /// would replace the earlier pending intent.
        /// </summary>
        private int requestCode = 1001;
        private readonly NotificationReceiver notificationReceiver = new NotificationReceiver();
        /// <summary>
        /// Set once ScheduleNotification has registered notificationReceiver, so later alarms do
        /// not register the same receiver again.
        /// </summary>
        private bool notificationReceiverRegistered = false;

        public NotificationManagerAndroid()
        {
        }

        /// <summary>
        /// Cancels every alarm set through ScheduleNotification; SetupNotifications schedules them
        /// again.
        /// </summary>
        public override void CancelNotifications()
        {
            // With no intents held there is no alarm to cancel, and the method returns without
            // touching pendingNotifications.
            if (pendingIntents.Count == 0)
                return;
            AlarmManager alarmManager = Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;

            foreach (var pendingIntent in pendingIntents.Values)
            {
                alarmManager.Cancel(pendingIntent);
            }
            // Both maps are emptied, so the next SetupNotifications compares against an empty
            // pending list.
            pendingIntents.Clear();
            pendingNotifications.Clear();
        }

        public override void SetupNotifications ()
		{
			Console.WriteLine("NotificationManagerAndroid - Setting up notificiations");

			// The arguments are passed to the base class helper as they stand; the returned list
			// is the current set that the pending notifications are compared against.
			List<NotificationObject> notificationList = GetSortedNotifications(Phone.Instance, 20, 20);
			Console.WriteLine("NotificationManagerAndroid - Preparing " + notificationList.Count + " notificiations");

			// Takes a snapshot of the keys as a list for the comparison helpers; changes made to
			// pendingNotifications later in this call do not affect it.
			List<NotificationObject> pendingNotificationList = new List<NotificationObject>();
			foreach (NotificationObject notification in pendingNotifications.Keys) {
				pendingNotificationList.Add (notification);
			}

            // Cancel all notifications that are outdated:
            List<NotificationObject> toSchedule = GetNotificationsToSchedule(pendingNotificationList, notificationList);
            List<NotificationObject> toCancel = GetNotificationsToCancel(pendingNotificationList, notificationList);

            Console.WriteLine("NotificationManagerAndroid - Notifications to schedule count = " + toSchedule.Count
                + " and notifications to cancel count = " + toCancel.Count);
            // Cancels run before scheduling, so outdated alarms and their dictionary entries are
            // removed before new ones are added.
            foreach (var notificationObj in toCancel)
			{
				CancelNotification(notificationObj);
			}
			
			foreach (NotificationObject notification in toSchedule) {
				ScheduleNotification (notification);
			}
		}

		private void CancelNotification(NotificationObject notification)
        {
            // A notification with no stored intent has no alarm this class can cancel; it returns
            // early, and any entry it has in pendingNotifications remains.
            if (!pendingIntents.ContainsKey(notification))
            {
                Console.WriteLine("NotificationManagerAndroid - Failed to cancel notification as it was not in pending intents");
                return;
            }

            PendingIntent pendingIntent = pendingIntents[notification];
            AlarmManager alarmManager = Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;
            // The alarm is cancelled and its entry leaves pendingIntents with it.
            alarmManager.Cancel(pendingIntent);
            pendingIntents.TryRemove(notification, out pendingIntent);
            byte value;
            pendingNotifications.TryRemove(notification, out value);
        }

        //***** Schedule notifications ********
        private void ScheduleNotification(NotificationObject notification)
        {
            // The notification is recorded before its type is checked; the checks below run in
            // this order, and the first true one picks the title and text.
            pendingNotifications.Add(notification, (byte)0);
            if (notification.IsActivityReminder())
            {
                ScheduleActivityNotificationReminder(notification);
                return;
            }
            if (notification.IsActivityStart())
            {
                ScheduleActivityNotificationStart(notification);
                return;
            }
            if (notification.IsActivityHalfway())
            {
                ScheduleActivityNotificationHalfway(notification);
                return;
            }
            if (notification.IsActivityDone())
            {
                ScheduleActivityNotificationDone(notification);
                return;
            }
            if (notification.IsActivityChange())
            {
                ScheduleActivityNotificationChange(notification);
                return;
            }
            if (notification.IsQuestionStart())
            {
                ScheduleQuestionNotificationStart(notification);
                return;
            }
            Console.WriteLine("NotificationManagerAndroid - Failed to identify notification type. Could not schedule it");
        }

		private void ScheduleActivityNotificationReminder(NotificationObject notification)
        {

            string title = AppResource.Notification_Reminder;
            string text = notification.Activity.Title;
            ScheduleNotification (notification, title, text);
		}

		private void ScheduleActivityNotificationStart(NotificationObject notification)
        {

            string title = AppResource.Notification_Start;
            string text = notification.Activity.Title;
            ScheduleNotification(notification, title, text);
		}

		private void ScheduleActivityNotificationHalfway(NotificationObject notification)
        {
            string title = AppResource.Notification_Halfway;
            string text = notification.Activity.Title;
            ScheduleNotification(notification, title, text);
		}

		private void ScheduleActivityNotificationDone(NotificationObject notification)
        {

            string title = AppResource.Notification_Done;
            string text = notification.Activity.Title;
            ScheduleNotification(notification, title, text);
            
		}

		private void ScheduleActivityNotificationChange(NotificationObject notification)
        {
            // The title names the finished activity (Item1) and the text names the one that begins
            // next (Item2), each joined to its resource string with a space.
            string title = AppResource.AppleWatch_DoneWith + " " + notification.ActivityPair.Item1.Title;
            string text = AppResource.AppleWatch_NowBegins + " " + notification.ActivityPair.Item2.Title;
            // Collapses a doubled space: a resource "Now begins " plus " " plus "Run" gives "Now
            // begins  Run", which becomes "Now begins Run". The title is not changed this way.
            text = text.Replace("  ", " ");

            ScheduleNotification(notification, title, text);
		}

		private void ScheduleQuestionNotificationStart(NotificationObject notification)
        {
            string title = AppResource.General_DaltavioIsAsking;
            string text = notification.Question.Title;
            ScheduleNotification(notification, title, text);
		}

		private void ScheduleNotification(NotificationObject notification, string title, string text)
        {
            // Fire time relative to local now: a FireTime 90 seconds ahead gives 90000 ms, which
            // is later added to the Java epoch clock to get the alarm's absolute time.
            TimeSpan difference = notification.FireTime - DateTime.Now;

            requestCode++;
            var notificationIntentId = NotificationIntentId;

            // Every alarm shares this action, which is also the filter the receiver is registered
            // for. The extras carry the title and text, the notification type, its object id and
            // the profile that was current when it was scheduled.
            var intent = new Intent(notificationIntentId);
            intent.PutExtra(TitleKey, title);
            intent.PutExtra(TextKey, text);
            intent.PutExtra(NotificationTypeKey, notification.type);
            intent.PutExtra(ObjectIdKey, notification.ObjectId);
            intent.PutExtra(ProfileIdKey, Phone.Instance.ProfileManager.GetCurrentProfileId());

            PendingIntent pendingIntent = PendingIntent.GetBroadcast (global::Android.App.Application.Context, requestCode, intent, PendingIntentFlags.CancelCurrent);
			AlarmManager alarmManager = Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;

			long currentTime = Java.Lang.JavaSystem.CurrentTimeMillis();
			// Converts the .NET time difference into the epoch-millisecond time that
			// AlarmType.RtcWakeup expects.
			long timeInMilliseconds = currentTime + (long)difference.TotalMilliseconds;

            alarmManager.SetExact(AlarmType.RtcWakeup, timeInMilliseconds, pendingIntent);
            // Registers the receiver object with the first scheduled notification only.
            if (!notificationReceiverRegistered)
            {
                global::Android.App.Application.Context.RegisterReceiver(notificationReceiver, new IntentFilter(notificationIntentId));
                notificationReceiverRegistered = true;
            }
            // Stored only after the alarm is set, so CancelNotification and CancelNotifications
            // can later cancel it with this same intent.
            pendingIntents.Add(notification, pendingIntent);
        }
    }
}
