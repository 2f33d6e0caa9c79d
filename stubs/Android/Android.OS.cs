// Stand-in for Mono.Android's Android.OS, Android.Util, Android.Net and Android.Manifest types the
// head calls. Looper is the app's main thread: the host prepares it on its own thread and runs it.
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public interface IBinder { }

    public static class Build
    {
        public static class VERSION
        {
            // Android 9 (API 28), the last the Support libraries and GCM were used with.
            public static readonly string Sdk = "28";
        }
    }

    public class BaseBundle : Java.Lang.Object
    {
        readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string>();

        public string GetString(string key)
        {
            values.TryGetValue(key, out string value);
            return value;
        }

        public void PutString(string key, string value)
        {
            values[key] = value;
        }
    }

    public class Bundle : BaseBundle { }

    public class PersistableBundle : BaseBundle { }

    public sealed class Looper
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        readonly CancellationTokenSource quit = new CancellationTokenSource();
        Thread thread;

        public static Looper MainLooper { get; private set; }

        // Makes the calling thread the app's main thread.
        public static void PrepareMainLooper()
        {
            MainLooper = new Looper { thread = Thread.CurrentThread };
        }

        // Runs the main thread's messages until Quit; an exception in one ends the app, as on a phone.
        public static void Loop()
        {
            try
            {
                while (true)
                {
                    MainLooper.queue.Take(MainLooper.quit.Token)();
                }
            }
            catch (OperationCanceledException) when (MainLooper.quit.IsCancellationRequested) { }
        }

        // Ends Loop; messages not yet run are dropped.
        public void Quit()
        {
            quit.Cancel();
        }

        internal bool IsCurrentThread => Thread.CurrentThread == thread;

        internal void Post(Action action)
        {
            queue.Add(action);
        }

        internal void PostDelayed(Action action, TimeSpan delay)
        {
            Task.Delay(delay < TimeSpan.Zero ? TimeSpan.Zero : delay).ContinueWith(_ => Post(action));
        }
    }

    // Posts work to a looper's thread, as whoever plays the OS does.
    public class Handler : Java.Lang.Object
    {
        readonly Looper looper;

        public Handler(Looper looper)
        {
            this.looper = looper;
        }

        public bool Post(Action action)
        {
            looper.Post(action);
            return true;
        }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        internal long[] Timings;

        public static VibrationEffect CreateWaveform(long[] timings, int repeat)
        {
            return new VibrationEffect { Timings = timings };
        }
    }

    // The motor: each pattern is written to the console and stays in Patterns until whoever plays the
    // user takes it.
    public class Vibrator : Java.Lang.Object
    {
        public static readonly BlockingCollection<long[]> Patterns = new BlockingCollection<long[]>();

        public void Vibrate(VibrationEffect vibe)
        {
            Vibrate(vibe.Timings, -1);
        }

        public void Vibrate(long[] pattern, int repeat)
        {
            Console.WriteLine("Vibrator - Vibrating with pattern " + string.Join(",", pattern) + " ms");
            Patterns.Add(pattern);
        }
    }
}

namespace Android.Util
{
    public enum Base64Flags { Default = 0 }

    public static class Base64
    {
        public static byte[] Decode(string str, Base64Flags flags)
        {
            return Convert.FromBase64String(str);
        }

        public static string EncodeToString(byte[] input, Base64Flags flags)
        {
            return Convert.ToBase64String(input);
        }
    }

    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            Console.WriteLine(tag + " - " + msg);
            return 0;
        }

        public static int Debug(string tag, string msg)
        {
            return Info(tag, msg);
        }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        string uri;

        public static Uri Parse(string uriString)
        {
            return new Uri { uri = uriString };
        }

        public string Path => new System.Uri(uri).AbsolutePath;

        public override string ToString()
        {
            return uri;
        }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
        }
    }
}
