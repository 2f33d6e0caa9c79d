/*
 * Schedules an exact wake-up alarm that broadcasts a fixed intent action at the next update time,
 * and keeps broadcast receivers registered for that action. SetupBackgroundUpdates first cancels
 * every PendingIntent this manager has recorded. It then reads the update frequency from stored
 * user settings, asks TimeFormatter for the next fire time, and hands that time to
 * ScheduleBackgroundUpdate along with the current request-code counter. Scheduling wraps the
 * intent in a PendingIntent, records it for later cancelling, sets an RTC wake-up alarm and
 * registers this manager's receiver once. DaltavioBackgroundUpdateService registers its own
 * receiver for the same action when created and unregisters it when destroyed.
 */
using Android.App;
using Android.App.Job;
using Android.Content;
using Android.OS;
using Java.Lang;
using galsarex.android.Main.BackgroundJob;
using galsarex.Core;
using System;
using System.Collections.Generic;
using galsarex.Storage;
using galsarex.Tools;
using common.Core;
using common.Tools;

namespace galsarex.android.Main.BackgroundUpdates
{
    /// <summary>
    /// Service that never binds; while it is alive it keeps a receiver registered for the update
    /// action.
    /// </summary>
    [Service]
    public class DaltavioBackgroundUpdateService : Service
    {
        public override IBinder OnBind(Intent intent)
        {
            // Returning null means no client can bind to this service.
            return null;
        }

        /// <summary>
        /// Static so that the static RegisterBroadcastReceiver can set it and OnDestroy can
        /// unregister the same instance.
        /// </summary>
        static BroadcastReceiver backgroundUpdateReceiver;

        public override void OnCreate()
        {
            Console.WriteLine("BackgroundUpdateService - OnCreate called");
            RegisterBroadcastReceiver();
        }

        public override void OnDestroy()
        {
            Console.WriteLine("BackgroundUpdateService - OnDestroyed called");
            // Unregisters through the application context, the same context
            // RegisterBroadcastReceiver used to register it.
            Application.Context.UnregisterReceiver(backgroundUpdateReceiver);
            backgroundUpdateReceiver = null;
        }

        /// <summary>
        /// Each call creates a new receiver, stores it in the static field and registers it for the
        /// update action.
        /// </summary>
        public static void RegisterBroadcastReceiver()
        {
            backgroundUpdateReceiver = new BackgroundUpdateReceiver();
            var intentFilter = new IntentFilter(BackgroundUpdateManagerAndroid.BackgroundUpdateIntentId);
            Application.Context.RegisterReceiver(backgroundUpdateReceiver, intentFilter);
        }

    }


    class BackgroundUpdateManagerAndroid : common.Core.BackgroundUpdateManager
    {
        /// <summary>
        /// One action string serves the alarm's intent and both receivers' filters, so changing it
        /// here changes all three together.
        /// </summary>
        public static readonly string BackgroundUpdateIntentId = "galsarex.android.backgroundupdate.intent.id";

        /// <summary>
        /// Holds every PendingIntent handed to the alarm manager since the last cancel, so
        /// CancelBackgroundUpdates can reach each one.
        /// </summary>
        HashSet<PendingIntent> pendingIntents = new HashSet<PendingIntent>();


        private static BackgroundUpdateManagerAndroid instance;
        /// <summary>
        /// Created on first access and reused after that.
        /// </summary>
        public static BackgroundUpdateManagerAndroid Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BackgroundUpdateManagerAndroid();
                }

                return instance;
            }
        }

        private readonly BackgroundUpdateReceiver backgroundUpdateReceiver = new BackgroundUpdateReceiver();
        /// <summary>
        /// Set after the first registration so backgroundUpdateReceiver is not registered a second
        /// time by this manager.
        /// </summary>
        private bool backgroundUpdateReceiverRegistered = false;

        /// <summary>
        /// Request code for the next PendingIntent. It starts at 35 and rises by one per schedule
        /// call, so successive alarms get distinct request codes.
        /// </summary>
        private int updateCount = 35;

        public override void SetupBackgroundUpdates()
        {
            // Cancelling first leaves only the newly scheduled alarm among those this manager
            // tracks.
            CancelBackgroundUpdates();
            common.Storage.UserSettings.UpdateFrequency backgroundUpdateFrequency = Phone.Instance.Repository.LoadUserSettings().BackgroundUpdateFrequency;
            DateTime backgroundUpdateTime = TimeFormatter.NextBackgroundUpdateFireTime(backgroundUpdateFrequency);
            ScheduleBackgroundUpdate(backgroundUpdateTime, updateCount);
        }

        public override void CancelBackgroundUpdates()
        {
            foreach (var pending in pendingIntents)
            {
                pending.Cancel();
            }
            pendingIntents.Clear();
            Console.WriteLine($"BackgroundUpdateManagerAndroid - BackgroundUpdates was cancelled");
        }

        private void ScheduleBackgroundUpdate(DateTime backgroundUpdateTime, int requestCode)
        {
            // The counter rises before the early return below, and requestCode already holds the
            // value from before the increment. For example, the first call uses 35 and leaves the
            // counter at 36.
            updateCount++;
            Console.WriteLine($"BackgroundUpdateManagerAndroid - Scheduling background update at {backgroundUpdateTime} with request code {requestCode}");

            TimeSpan timeSpan = backgroundUpdateTime - DateTime.Now;
            // A fire time that is already past, or less than 100 ms away, is dropped. In that case
            // no alarm is set and no receiver is registered on this call.
            if (timeSpan.TotalMilliseconds <  100)
            {
                Console.WriteLine("BackgroundUpdateManager - Alarm scheduled to earlier than now");
                return;
            }

            var intentAction = BackgroundUpdateIntentId;

            Intent intent = new Intent(intentAction);
            // With UpdateCurrent, a PendingIntent that matches this request code and action is
            // reused and its extras are updated.
            PendingIntent pending = PendingIntent.GetBroadcast(Application.Context, requestCode, intent, PendingIntentFlags.UpdateCurrent);

            pendingIntents.Add(pending);

            AlarmManager alarmManager = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);


            // The alarm needs Java epoch milliseconds. Adding the .NET delta to Java's current
            // time avoids converting the local DateTime itself. For example, a fire time of
            // 10:00:00 at 09:59:30 gives a delta of 30000 ms, so notifyTime is CurrentTimeMillis +
            // 30000.
            long currentTime = global::Java.Lang.JavaSystem.CurrentTimeMillis();
            long notifyTime = currentTime + (long)timeSpan.TotalMilliseconds; // he we, extract the offset from our delta time to make sure notification is working

            // RtcWakeup wakes the device at that wall-clock time; SetExact asks the system not to
            // defer the alarm.
            alarmManager.SetExact(AlarmType.RtcWakeup, notifyTime, pending);


            // Registers the receiver instance with the first schedule call only.
            if (!backgroundUpdateReceiverRegistered)
            {
                Application.Context.RegisterReceiver(backgroundUpdateReceiver, new IntentFilter(intentAction));
                backgroundUpdateReceiverRegistered = true;
            }
        }

        /// <summary>
        /// Only logs on Android.
        /// </summary>
        public override void OnBackgroundUpdate()
        {
            Console.WriteLine($"BackgroundUpdateManagerAndroid - OnBackgroundUpdate called at {DateTime.Now} - Not used!");
        }


        public BackgroundUpdateManagerAndroid()
        {
        }
    }

}
