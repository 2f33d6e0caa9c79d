// Stand-in for Mono.Android's Android.Content, Android.Content.PM, Android.Content.Res and
// Android.Preferences types the head calls. The process's broadcast receivers, started services and
// system services live here, and the activities other apps were asked to start (Context.Started);
// preferences are kept in a file in the app's data folder.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using Android.App;
using Android.App.Job;
using Android.OS;
using Android.Runtime;
using Android.Views.InputMethods;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string ActivityService = "activity";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";
        public const string JobSchedulerService = "jobscheduler";
        public const string NotificationService = "notification";
        public const string VibratorService = "vibrator";

        static readonly ConcurrentDictionary<string, Java.Lang.Object> services = new ConcurrentDictionary<string, Java.Lang.Object>();
        static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();
        static readonly ConcurrentDictionary<Type, Service> runningServices = new ConcurrentDictionary<Type, Service>();
        static readonly Android.Content.Res.Resources resources = new Android.Content.Res.Resources();

        public Android.Content.Res.Resources Resources => resources;

        public string PackageName => (string)Application.Manifest.Attribute("package");

        public Java.Lang.Object GetSystemService(string name)
        {
            return services.GetOrAdd(name, n => n switch
            {
                ActivityService => new ActivityManager(),
                AlarmService => new AlarmManager(),
                InputMethodService => new InputMethodManager(),
                JobSchedulerService => new JobScheduler(),
                NotificationService => new NotificationManager(),
                VibratorService => new Vibrator(),
                _ => null
            });
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers)
            {
                receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
            }
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                // A receiver that is not registered is ignored here; Android's unregisterReceiver
                // throws IllegalArgumentException for it.
                receivers.RemoveAll(r => r.Key == receiver);
            }
        }

        // Runs OnReceive on the main thread of each receiver registered for the action, and of a new
        // instance of each manifest receiver ([BroadcastReceiver] with a matching [IntentFilter]).
        public void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets;
            lock (receivers)
            {
                targets = receivers.Where(r => r.Value.Action == intent.Action).Select(r => r.Key).Distinct().ToList();
            }
            targets.AddRange(Application.AppAssembly.GetTypes()
                .Where(t => t.IsDefined(typeof(BroadcastReceiverAttribute)) && t.GetCustomAttributes<IntentFilterAttribute>().Any(f => f.Actions.Contains(intent.Action)))
                .Select(t => (BroadcastReceiver)Activator.CreateInstance(t)));
            foreach (BroadcastReceiver receiver in targets)
            {
                Looper.MainLooper.Post(() => receiver.OnReceive(Application.Context, intent));
            }
        }

        // Creates the service on the main thread and runs its OnCreate, unless it is running already.
        public ComponentName StartService(Intent service)
        {
            Looper.MainLooper.Post(() =>
            {
                // A running service gets nothing on a second start; Android calls onStartCommand
                // on every start, even when the service already exists.
                Type type = service.Component.Class.Type;
                if (!runningServices.ContainsKey(type))
                {
                    runningServices[type] = (Service)Activator.CreateInstance(type);
                    runningServices[type].OnCreate();
                }
            });
            return service.Component;
        }

        // The activities other apps were asked to start ("<action> <data>"), in order, for whoever
        // plays the user to look at.
        public static readonly BlockingCollection<string> Started = new BlockingCollection<string>();

        // No other app is installed to handle it, so the request is only logged and kept in Started.
        public void StartActivity(Intent intent)
        {
            Console.WriteLine("Context - StartActivity " + intent.Action + " " + intent.Data);
            // Android throws ActivityNotFoundException when no installed app handles the intent;
            // here the call never fails.
            Started.Add(intent.Action + " " + intent.Data);
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BroadcastReceiverAttribute : Attribute { }

    [Flags]
    public enum ActivityFlags
    {
        ClearTop = 0x04000000,
        NewTask = 0x10000000,
        SingleTop = 0x20000000
    }

    public class ComponentName : Java.Lang.Object
    {
        internal readonly Java.Lang.Class Class;

        public ComponentName(Context pkg, Java.Lang.Class cls)
        {
            Class = cls;
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        readonly Bundle extras = new Bundle();
        internal readonly string Action;
        internal readonly ComponentName Component;
        internal Android.Net.Uri Data;

        public Intent(string action)
        {
            Action = action;
        }

        public Intent(Context packageContext, Type type)
        {
            Component = new ComponentName(packageContext, Java.Lang.Class.FromType(type));
        }

        public Intent PutExtra(string name, string value)
        {
            extras.PutString(name, value);
            return this;
        }

        public string GetStringExtra(string name)
        {
            return extras.GetString(name);
        }

        public Intent SetData(Android.Net.Uri data)
        {
            Data = data;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags)
        {
            return this;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly string Action;

        public IntentFilter(string action)
        {
            Action = action;
        }
    }

    public interface ISharedPreferences
    {
        bool Contains(string key);
        string GetString(string key, string defValue);
        ISharedPreferencesEditor Edit();
    }

    public interface ISharedPreferencesEditor
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor Remove(string key);
        void Apply();
    }

    // One preferences file, kept as JSON in the app's data folder; Apply writes it at once.
    class SharedPreferences : ISharedPreferences
    {
        readonly string file = Path.Combine(Application.DataDir, "shared_prefs.json");
        readonly Dictionary<string, string> values;

        public SharedPreferences()
        {
            values = File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) : new Dictionary<string, string>();
        }

        public bool Contains(string key)
        {
            lock (values) return values.ContainsKey(key);
        }

        public string GetString(string key, string defValue)
        {
            lock (values) return values.TryGetValue(key, out string value) ? value : defValue;
        }

        public ISharedPreferencesEditor Edit()
        {
            return new Editor(this);
        }

        class Editor : ISharedPreferencesEditor
        {
            readonly SharedPreferences preferences;
            readonly List<Action<Dictionary<string, string>>> changes = new List<Action<Dictionary<string, string>>>();

            public Editor(SharedPreferences preferences)
            {
                this.preferences = preferences;
            }

            public ISharedPreferencesEditor PutString(string key, string value)
            {
                // A null value is stored as null here; on Android, putString with null removes the
                // key, so Contains then gives false.
                changes.Add(v => v[key] = value);
                return this;
            }

            public ISharedPreferencesEditor Remove(string key)
            {
                changes.Add(v => v.Remove(key));
                return this;
            }

            /// <summary>
            /// Changes run in call order and the file is written before Apply returns; Android's
            /// apply updates memory at once and writes the file in the background. Editors from
            /// separate Edit calls each hold their own list, so one editor's Apply does not carry
            /// another's changes.
            /// </summary>
            public void Apply()
            {
                lock (preferences.values)
                {
                    changes.ForEach(change => change(preferences.values));
                    File.WriteAllText(preferences.file, JsonSerializer.Serialize(preferences.values));
                }
            }
        }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenSize = 0x400
    }

    public enum ScreenOrientation { Portrait = 1 }

    public enum Permission { Granted = 0, Denied = -1 }
}

namespace Android.Content.Res
{
    // Finds the app's resources by the ids of its Resource class (named by [assembly:
    // ResourceDesigner]) in the Resources folder copied beside the app.
    public class Resources : Java.Lang.Object
    {
        public class Theme : Java.Lang.Object { }

        static Type ResourceClass => Application.AppAssembly.GetType(Application.AppAssembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName);

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // Only a bare field name is looked up and defPackage is ignored; Android also accepts
            // names of the form type/name or package:type/name. defType must equal the nested
            // class name in lower case, and a miss gives 0, as on Android.
            FieldInfo field = ResourceClass.GetNestedTypes().FirstOrDefault(t => t.Name.ToLowerInvariant() == defType)?.GetField(name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        // The file of a drawable, mipmap or layout: Resources/<type>/<name>.*
        internal string GetFile(int id)
        {
            foreach (Type type in ResourceClass.GetNestedTypes())
            {
                foreach (FieldInfo field in type.GetFields().Where(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id))
                {
                    return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", type.Name.ToLowerInvariant()), field.Name + ".*").Single();
                }
            }
            throw new Java.Lang.Exception("Resources - Resource ID #0x" + id.ToString("x") + " not found");
        }
    }
}

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        static readonly Lazy<Android.Content.ISharedPreferences> preferences = new Lazy<Android.Content.ISharedPreferences>(() => new Android.Content.SharedPreferences());

        public static Android.Content.ISharedPreferences GetDefaultSharedPreferences(Android.Content.Context context)
        {
            return preferences.Value;
        }
    }
}
