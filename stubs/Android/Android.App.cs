// Stand-in for Mono.Android's Android.App and Android.App.Job types the head calls. The host plays
// the launcher through Instrumentation; alarms, jobs and notifications do the system's part.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Application : Context
    {
        // The app's assembly: that of the first activity the launcher creates.
        internal static Assembly AppAssembly;
        internal static readonly XElement Manifest = XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        // The app's data folder (preferences, Forms' properties): $GALSAREX_DATA_DIR, by default a
        // folder named after the package in the user's local application data.
        internal static readonly string DataDir = Directory.CreateDirectory(Environment.GetEnvironmentVariable("GALSAREX_DATA_DIR")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), (string)Manifest.Attribute("package"))).FullName;

        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        Window window;

        public Activity()
        {
            Application.AppAssembly ??= GetType().Assembly;
        }

        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        // No window is shown, so no view has the focus.
        public View CurrentFocus => null;

        public Window Window => window ??= new Window(this);

        protected internal virtual void OnCreate(Bundle savedInstanceState) { }
        protected internal virtual void OnStart() { }
        protected internal virtual void OnResume() { }
        protected internal virtual void OnPause() { }
        protected internal virtual void OnStop() { }
        protected internal virtual void OnDestroy() { }
        public virtual void OnBackPressed() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
    }

    // What the system calls an activity's lifecycle through.
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.OnStart();
        public void CallActivityOnResume(Activity activity) => activity.OnResume();
        public void CallActivityOnPause(Activity activity) => activity.OnPause();
        public void CallActivityOnStop(Activity activity) => activity.OnStop();
        public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();
    }

    public enum Result { }

    public abstract class Service : Context
    {
        public abstract IBinder OnBind(Intent intent);
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public Android.Content.PM.ScreenOrientation ScreenOrientation { get; set; }
        public Android.Content.PM.ConfigChanges ConfigurationChanges { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ServiceAttribute : Attribute
    {
        public bool Exported { get; set; }
        public string Name { get; set; }
        public string Permission { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }

    public class ActivityManager : Java.Lang.Object
    {
        public void GetMemoryInfo(MemoryInfo outInfo)
        {
            GCMemoryInfo info = GC.GetGCMemoryInfo();
            outInfo.TotalMem = info.TotalAvailableMemoryBytes;
            // LowMemory is never set here and stays false; Android also sets it when available
            // memory falls to the system's low-memory threshold. Both sizes come from the .NET
            // GC's view of this process, not from a device.
            outInfo.AvailMem = info.TotalAvailableMemoryBytes - info.MemoryLoadBytes;
        }

        public class MemoryInfo : Java.Lang.Object
        {
            public bool LowMemory { get; set; }
            public long AvailMem { get; set; }
            public long TotalMem { get; set; }
        }
    }

    public enum AlarmType { RtcWakeup = 0 }

    public class AlarmManager : Java.Lang.Object
    {
        readonly ConcurrentDictionary<PendingIntent, long> alarms = new ConcurrentDictionary<PendingIntent, long>();

        // Sends the operation at triggerAtMillis (wall clock), unless it is cancelled or set anew.
        public void SetExact(AlarmType type, long triggerAtMillis, PendingIntent operation)
        {
            alarms[operation] = triggerAtMillis;
            Looper.MainLooper.PostDelayed(() =>
            {
                if (alarms.TryRemove(new KeyValuePair<PendingIntent, long>(operation, triggerAtMillis)))
                {
                    operation.Send();
                }
            }, TimeSpan.FromMilliseconds(triggerAtMillis - Java.Lang.JavaSystem.CurrentTimeMillis()));
        }

        public void Cancel(PendingIntent operation)
        {
            alarms.TryRemove(operation, out _);
        }

        // The alarms still to go off, as `adb shell dumpsys alarm` lists them: operation, action, time.
        public IList<(PendingIntent Operation, string Action, long TriggerAtMillis)> Pending =>
            alarms.Where(a => !a.Key.Cancelled).Select(a => (a.Key, a.Key.Intent.Action, a.Value)).ToList();
    }

    [Flags]
    public enum PendingIntentFlags
    {
        UpdateCurrent = 0x08000000,
        CancelCurrent = 0x10000000
    }

    public class PendingIntent : Java.Lang.Object
    {
        internal readonly Intent Intent;
        internal bool Cancelled;

        PendingIntent(Intent intent)
        {
            Intent = intent;
        }

        /// <summary>
        /// requestCode and flags are ignored and each call gives a new object; on Android, calls
        /// with the same request code and an equal intent give the same PendingIntent, so an alarm
        /// set with one can be cancelled with another, which here finds nothing.
        /// </summary>
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }

        public static PendingIntent GetBroadcast(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            return new PendingIntent(intent);
        }

        public void Cancel()
        {
            Cancelled = true;
        }

        /// <summary>
        /// Every PendingIntent is sent as a broadcast here, including one from GetActivity, which
        /// on Android would start the activity instead.
        /// </summary>
        internal void Send()
        {
            if (!Cancelled)
            {
                Application.Context.SendBroadcast(Intent);
            }
        }
    }

    [Flags]
    public enum NotificationFlags { AutoCancel = 0x10 }

    public enum NotificationImportance { High = 4 }

    public enum NotificationVisibility { Public = 1 }

    public class Notification : Java.Lang.Object
    {
        public const string ExtraTitle = "android.title";
        public const string ExtraText = "android.text";

        public Bundle Extras { get; } = new Bundle();
        public NotificationFlags Flags { get; set; }
        public Android.Graphics.Bitmap LargeIcon { get; set; }

        public class Builder : Java.Lang.Object
        {
            readonly Notification notification = new Notification();

            public Builder(Context context) { }

            public Builder(Context context, string channelId) { }

            public Builder SetContentTitle(string title)
            {
                notification.Extras.PutString(ExtraTitle, title);
                return this;
            }

            public Builder SetContentText(string text)
            {
                notification.Extras.PutString(ExtraText, text);
                return this;
            }

            public Builder SetContentIntent(PendingIntent intent) => this;

            public Builder SetLargeIcon(Android.Graphics.Bitmap b)
            {
                notification.LargeIcon = b;
                return this;
            }

            public Builder SetLocalOnly(bool localOnly) => this;
            /// <summary>
            /// The argument is ignored, so Flags never gets AutoCancel; Android's builder sets that
            /// flag when autoCancel is true.
            /// </summary>
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetShowWhen(bool show) => this;
            public Builder SetSmallIcon(int icon) => this;

            public Notification Build() => notification;
        }
    }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { }

        public int LightColor { get; set; }
        public NotificationVisibility LockscreenVisibility { get; set; }
    }

    // The notification shade: a posted notification is written to the console and stays in Posted
    // until whoever plays the user takes it.
    public class NotificationManager : Java.Lang.Object
    {
        public static readonly BlockingCollection<Notification> Posted = new BlockingCollection<Notification>();

        public void CreateNotificationChannel(NotificationChannel channel) { }

        public void Notify(int id, Notification notification)
        {
            Console.WriteLine("NotificationManager - Notification " + id + ": " + notification.Extras.GetString(Notification.ExtraTitle) + " - " + notification.Extras.GetString(Notification.ExtraText));
            Posted.Add(notification);
        }
    }
}

namespace Android.App.Job
{
    public abstract class JobService : Service
    {
        public override IBinder OnBind(Intent intent) => null;
        public abstract bool OnStartJob(JobParameters @params);
        public abstract bool OnStopJob(JobParameters @params);
        public void JobFinished(JobParameters @params, bool wantsReschedule) { }
    }

    public class JobParameters : Java.Lang.Object
    {
        public PersistableBundle Extras { get; internal set; }
    }

    public class JobInfo : Java.Lang.Object
    {
        internal Type Service;
        internal PersistableBundle Extras;
        internal long MinLatency;

        public class Builder : Java.Lang.Object
        {
            readonly JobInfo job = new JobInfo();

            /// <summary>
            /// jobId is ignored, so scheduling twice with the same id runs both jobs; Android's
            /// JobScheduler replaces the pending job that has that id.
            /// </summary>
            public Builder(int jobId, ComponentName jobService)
            {
                job.Service = jobService.Class.Type;
            }

            public Builder SetExtras(PersistableBundle extras)
            {
                job.Extras = extras;
                return this;
            }

            public Builder SetMinimumLatency(long minLatencyMillis)
            {
                job.MinLatency = minLatencyMillis;
                return this;
            }

            public Builder SetOverrideDeadline(long maxExecutionDelayMillis) => this;

            public JobInfo Build() => job;
        }
    }

    public class JobScheduler : Java.Lang.Object
    {
        // Starts the job on the main thread once its minimum latency has passed; 1 is RESULT_SUCCESS.
        public int Schedule(JobInfo job)
        {
            // The service is made fresh for each job and only OnStartJob runs; Android calls the
            // service's OnCreate first, and OnStopJob is never called here.
            Looper.MainLooper.PostDelayed(() => ((JobService)Activator.CreateInstance(job.Service)).OnStartJob(new JobParameters { Extras = job.Extras }),
                TimeSpan.FromMilliseconds(job.MinLatency));
            return 1;
        }
    }
}
