using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using galsarex.android;
using galsarex.Core;
using galsarex.Signup;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace galsarex.Tests
{
    // Plays the phone's OS and the user for the app's tests: the backend replacement on a free
    // loopback port, the app's main thread, MainActivity's lifecycle and the platform's dialogs.
    // The app's singletons live once per process, so every test that uses it is in this collection.
    [CollectionDefinition("app")]
    public class AppCollection { }

    static class Host
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        public static readonly string Url;
        public static MainActivity Activity;
        static readonly Instrumentation instrumentation = new Instrumentation();

        static Host()
        {
            string data = Path.Combine(Path.GetTempPath(), "galsarex-tests-" + Guid.NewGuid().ToString("N"));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Environment.SetEnvironmentVariable("GALSAREX_API_URL", Url);
            Environment.SetEnvironmentVariable("GALSAREX_DATA_DIR", Path.Combine(data, "app"));

            string root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "galsarex.slnx")))
            {
                root = Path.GetDirectoryName(root);
            }
            string configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(root, "stubs/Backend/bin", configuration, "net10.0/Backend.dll") + "\" --urls " + Url)
            {
                RedirectStandardOutput = true,
            };
            start.Environment["GALSAREX_BACKEND_DATA"] = Path.Combine(data, "backend.json");
            Process backend = Process.Start(start);
            backend.OutputDataReceived += (sender, e) => { };
            backend.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => backend.Kill();
            WaitFor(() =>
            {
                try
                {
                    return new HttpClient().GetAsync(Url).Result != null;
                }
                catch (AggregateException)
                {
                    return false;
                }
            });
        }

        // Runs an action on the app's main thread and waits for it; the first call makes the thread.
        public static T OnMain<T>(Func<T> func)
        {
            TaskCompletionSource<T> done = new TaskCompletionSource<T>();
            Action run = () =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            };
            if (Looper.MainLooper == null)
            {
                new Thread(() =>
                {
                    Looper.PrepareMainLooper();
                    run();
                    while (true)
                    {
                        try
                        {
                            Looper.Loop();
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine("Host - the main thread threw " + e);
                        }
                    }
                }) { IsBackground = true }.Start();
            }
            else
            {
                new Handler(Looper.MainLooper).Post(run);
            }
            Assert.True(done.Task.Wait(Timeout), "the main thread did not answer");
            return done.Task.Result;
        }

        public static void OnMain(Action action)
        {
            OnMain(() => { action(); return true; });
        }

        public static void WaitFor(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < Timeout, "timed out waiting");
                Thread.Sleep(50);
            }
        }

        // The launcher starts the app: MainActivity is created, started and resumed.
        public static Page Start()
        {
            Stop();
            OnMain(() =>
            {
                Activity = new MainActivity();
                instrumentation.CallActivityOnCreate(Activity, null);
                instrumentation.CallActivityOnStart(Activity);
                instrumentation.CallActivityOnResume(Activity);
            });
            // The app measures the screen after its first layout.
            WaitFor(() => Phone.Instance.Height > 0);
            return Shown();
        }

        public static void Stop()
        {
            if (Activity != null)
            {
                OnMain(() =>
                {
                    instrumentation.CallActivityOnPause(Activity);
                    instrumentation.CallActivityOnStop(Activity);
                    instrumentation.CallActivityOnDestroy(Activity);
                });
                Activity = null;
            }
            // A sync the app started still runs on: wait for it, so it can't write into the next test.
            WaitForSync();
        }

        // The app drops a sync asked for while one runs, and a sync still running writes on.
        public static void WaitForSync()
        {
            WaitFor(() =>
            {
                object sync = typeof(SyncManager).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                return sync == null || !(bool)typeof(SyncManager).GetField("currentlySyncing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(sync);
            });
        }

        // The user taps a view (its first gesture recognizer).
        public static void Tap(Element view)
        {
            WaitForSync();
            OnMain(() => ((TapGestureRecognizer)((View)view).GestureRecognizers[0]).SendTapped((View)view));
        }

        // What the app sent the backend replacement.
        public static JObject Records()
        {
            return JObject.Parse(new HttpClient().GetStringAsync(Url + "/_standin/records").Result);
        }

        // The page the user sees.
        public static Page Shown()
        {
            return OnMain(() =>
            {
                Page page = Xamarin.Forms.Application.Current.MainPage;
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            });
        }

        public static T WaitForPage<T>() where T : Page
        {
            WaitFor(() => Shown() is T);
            return (T)Shown();
        }

        // The next alert or action sheet the app shows.
        public static T Dialog<T>() where T : class
        {
            Assert.True(Dialogs.Open.TryTake(out object dialog, Timeout), "no dialog was shown");
            return Assert.IsType<T>(dialog);
        }

        // A user of the backend replacement, made through the app's own signup call.
        public static string NewUser(string password = "secret1")
        {
            string email = "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            HttpWebSignup.SignupResponse response = HttpWebSignup.Instance().PostSignup(new SignupUserModel
            {
                Email = email, Password = password, ConfirmPassword = password, Firstname = "Ada", Lastname = "Lovelace", Name = "Ada", AssociateProfile = true
            }).Result;
            Assert.Equal(HttpWebSignup.SignupResponse.Success, response);
            return email;
        }

        // Behind the licence check, which refuses every login: log in through the app's
        // AuthenticationManager, choose the first profile, and start the app.
        public static Page StartLoggedIn(string email = null)
        {
            Stop();
            OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
            if (Xamarin.Forms.Application.Current != null)
            {
                // The user before logs out, as the app has them do before another logs in.
                OnMain(() => Phone.Instance.ApplicationStateManager.LogOut());
            }
            email = email ?? NewUser();
            Assert.Equal(common.WebSync.AuthenticationManager.LoginAttempt.Success, Phone.Instance.AuthenticationManager.AttemptLoginAsync(email, "secret1").Result);
            Phone.Instance.Repository.SaveUserEmail(email);
            Assert.True(Phone.Instance.WebApiManager.GetProfiles(10).Result);
            Phone.Instance.ProfileManager.UpdateCurrentProfile(Phone.Instance.ProfileManager.GetProfiles().First().ProfileId);
            Page page = Start();
            return page is UI.Carousel.CarouselIntroPage ? Start() : page;
        }
    }
}
