using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Content;
using Android.Gms.Wearable;
using Android.OS;
using common.Core;
using common.Storage;
using galsarex.android.Main.BackgroundUpdates;
using galsarex.android.Main.PushNotifications;
using galsarex.android.shared.BluetoothSync;
using galsarex.Core;
using galsarex.HttpCalls;
using galsarex.translation;
using galsarex.UI;
using galsarex.UI.Menu;
using galsarex.UI.Menu.Activity;
using galsarex.UI.Question;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xunit;
using Application = Android.App.Application;
using NotificationManager = Android.App.NotificationManager;

namespace galsarex.Tests
{
    // The jobs the phone's OS starts: this class plays the OS (alarms going off, a broadcast sent
    // as adb would, the push service, a paired watch, the activity paused and resumed) and the
    // app's own receivers, services and managers do the rest.
    [Collection("app")]
    public class OsJobsTests : IDisposable
    {
        private static readonly Phone Device = Phone.Instance;

        // Opened once before, so that a start behind the login opens the main page, not the intro.
        public OsJobsTests()
        {
            Host.Start();
        }

        public void Dispose()
        {
            Host.Stop();
            Device.Repository.SaveUserSettings(UserSettings.GetDefaultUserSettings());
        }

        private static void Settings(Action<UserSettings> change)
        {
            UserSettings settings = Device.Repository.LoadUserSettings();
            change(settings);
            Device.Repository.SaveUserSettings(settings);
        }

        // An activity put on the server through the app's own call, as an editor on another phone would.
        private static DaltavioActivity AddActivity(DateTime start, DateTime end)
        {
            DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity(Device.ProfileManager.GetCurrentProfileId());
            activity.Title = "Swim " + activity.ActivityId.Substring(0, 6);
            activity.StartTime = start;
            activity.EndTime = end;
            activity.EnableNotifyStart = activity.EnableNotifyHalfway = activity.EnableNotifyBeforeEnd = true;
            activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
            Assert.True(HttpAddActivity.AddActivity(activity).Result);
            return activity;
        }

        private static bool Stored(DaltavioActivity activity)
        {
            return Device.Repository.LoadSchedule().Any(a => a.ActivityId == activity.ActivityId);
        }

        private static Notification Posted(string text)
        {
            Notification notification;
            do
            {
                Assert.True(NotificationManager.Posted.TryTake(out notification, Host.Timeout), "no notification was posted");
            }
            while (notification.Extras.GetString(Notification.ExtraText) != text);
            return notification;
        }

        private static long[] Vibration()
        {
            Assert.True(Vibrator.Patterns.TryTake(out long[] pattern, Host.Timeout), "the phone did not vibrate");
            return pattern;
        }

        // J3: in the background, the alarms set for an activity's notifications post them at their
        // times with the activity's title (the start one with its icon) and vibrate. The halfway one, switched off by the user,
        // is not posted (it would come a second before the done one and suppress it). The done
        // alarm still goes off after the start one has set up the following notifications.
        [Fact]
        public void NotificationAlarms_PostTheActivitysNotifications_InTheBackground()
        {
            Host.StartLoggedIn();
            Settings(s =>
            {
                s.AllowActivityReminderBannerNotifications = false;
                s.AllowActivityHalfwayBannerNotifications = false;
                s.AllowExternalVibrations = true;
            });
            DateTime start = DateTime.Now.AddSeconds(8);
            DaltavioActivity activity = AddActivity(start, start.AddSeconds(12));
            Host.Start(); // started again, the app syncs and sets the alarms
            Host.WaitFor(() => Device.DaltavioSchedule.GetActivityById(activity.ActivityId) != null);
            Host.Stop();
            while (Vibrator.Patterns.TryTake(out _)) { }

            Notification started = Posted(activity.Title);
            Assert.Equal(AppResource.Notification_Start, started.Extras.GetString(Notification.ExtraTitle));
            Assert.NotNull(started.LargeIcon);
            Assert.Equal(new long[] { 0, 250, 125, 250, 125, 250 }, Vibration());
            Assert.Equal(AppResource.Notification_Done, Posted(activity.Title).Extras.GetString(Notification.ExtraTitle));
            Assert.Equal(new long[] { 0, 1000 }, Vibration());
        }

        // J4: with updates every 15 minutes chosen, the update alarm (played by sending its
        // broadcast, as adb would) reaches BackgroundUpdateReceiver: the timed sync fetches the
        // schedule from the server and a new alarm takes the old one's place, within 15 minutes.
        [Fact]
        public void BackgroundUpdateAlarm_SyncsTheSchedule_AndSetsTheNextUpdate()
        {
            Settings(s => s.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.FifteenMinutes);
            Host.StartLoggedIn();
            Host.Stop();
            DaltavioActivity activity = AddActivity(DateTime.Now.AddHours(1), DateTime.Now.AddHours(2));
            AlarmManager alarms = (AlarmManager)Application.Context.GetSystemService(Context.AlarmService);
            // Read on the main thread, after the work the app still had queued there.
            PendingIntent first = Host.OnMain(() => alarms.Pending.Single(a => a.Action == BackgroundUpdateManagerAndroid.BackgroundUpdateIntentId).Operation);

            Application.Context.SendBroadcast(new Intent(BackgroundUpdateManagerAndroid.BackgroundUpdateIntentId));
            Host.WaitFor(() => Stored(activity));
            Host.WaitFor(() => alarms.Pending.Count(a => a.Action == BackgroundUpdateManagerAndroid.BackgroundUpdateIntentId && a.Operation != first) == 1);
            long next = alarms.Pending.Single(a => a.Action == BackgroundUpdateManagerAndroid.BackgroundUpdateIntentId).TriggerAtMillis;
            Assert.InRange(DateTimeOffset.FromUnixTimeMilliseconds(next).LocalDateTime, DateTime.Now, DateTime.Now.AddMinutes(15.1));
        }

        // J6, J5: the OS hands the app a new push token, which it registers on the server. Then, in
        // the background, a push for another profile is dropped and one for the current profile
        // runs OnPushNotificationJob, which acknowledges the sync and fetches the schedule.
        [Fact]
        public void Push_TheTokenIsRegistered_AndAPushForTheProfileSyncsInTheBackground()
        {
            string email = Host.NewUser();
            Host.StartLoggedIn(email);
            Host.Stop();
            string oldToken = Device.Repository.LoadDeviceToken();
            Host.OnMain(() => new InstanceIDListenerAndroid().OnTokenRefresh());
            string userId = (string)Host.Records()["Users"].Single(u => (string)u["Email"] == email)["UserId"];
            Host.WaitFor(() => Device.Repository.LoadDeviceToken() != oldToken
                && Host.Records()["PushRegistrations"].Any(p => (string)p["UserId"] == userId && (string)p["DeviceToken"] == Device.Repository.LoadDeviceToken()));

            string profileId = Device.ProfileManager.GetCurrentProfileId();
            DaltavioActivity activity = AddActivity(DateTime.Now.AddHours(1), DateTime.Now.AddHours(2));
            string otherSyncId = Guid.NewGuid().ToString(), syncId = Guid.NewGuid().ToString();
            Push("sync_" + Guid.NewGuid() + "_" + otherSyncId);
            Push("sync_" + profileId + "_" + syncId);
            Host.WaitFor(() => Host.Records()["SyncAcks"].Any(a => (string)a["SyncId"] == syncId && (string)a["ProfileId"] == profileId));
            Host.WaitFor(() => Stored(activity));
            Assert.DoesNotContain(Host.Records()["SyncAcks"], a => (string)a["SyncId"] == otherSyncId);
        }

        // The push service as GCM runs it: on its own thread, with the message in the data bundle.
        private static void Push(string message)
        {
            Bundle data = new Bundle();
            data.PutString("message", message);
            new PushNotificationReceiverAndroid().OnMessageReceived("/topics/global", data);
        }

        // J7: with a watch paired, a sync sends it the update request, and its login request is
        // answered with the refresh token and the current profile.
        [Fact]
        public void Watch_ASyncSendsTheUpdateRequest_AndALoginRequestIsAnswered()
        {
            Watch watch = Watch.Connect("Watch");
            try
            {
                Host.StartLoggedIn();
                Assert.Equal("default message", WatchMessage(watch, BluetoothSyncKeys.UpdateRequest));

                watch.SendMessage(Encoding.Default.GetBytes(BluetoothSyncKeys.LoginRequestKey + BluetoothSyncKeys.KeyDivider));
                JObject login = JObject.Parse(WatchMessage(watch, BluetoothSyncKeys.LoginInfoKey));
                Assert.Equal(Device.Repository.LoadRefreshToken(), (string)login["RefreshToken"]);
                Assert.Equal(Device.ProfileManager.GetCurrentProfileId(), (string)login["CurrentProfile"]["ProfileId"]);
            }
            finally
            {
                watch.Disconnect();
            }
        }

        // The next message the app sent the watch under the key (others are skipped).
        private static string WatchMessage(Watch watch, string key)
        {
            while (true)
            {
                Assert.True(watch.Received.TryTake(out byte[] data, Host.Timeout), "the watch got no " + key);
                string[] keyAndMessage = Encoding.Default.GetString(data).Split(BluetoothSyncKeys.KeyDivider);
                if (keyAndMessage[0] == key)
                {
                    return keyAndMessage[1];
                }
            }
        }

        // J1a: pausing the activity stops the update thread; resuming starts it again, refreshes the
        // page (the activity that began meanwhile is current) and shows the question that came due.
        [Fact]
        public void PauseAndResume_StopTheUpdateThread_ThenRefreshAndShowTheDueQuestion()
        {
            Host.StartLoggedIn();
            DateTime due = DateTime.Now.AddSeconds(8);
            AddActivity(due, due.AddHours(1));
            new HttpClient().PostAsync(Host.Url + "/_standin/profiles/" + Device.ProfileManager.GetCurrentProfileId() + "/questions", new StringContent(
                "{\"Title\":\"Ready?\",\"StartTime\":\"" + due.ToUniversalTime().ToString("s") + "Z\",\"EndTime\":\"" + due.ToUniversalTime().AddHours(1).ToString("s") + "Z\"}")).Wait();
            AppPage page = Assert.IsType<AppPage>(Host.Start()); // started again, the app syncs
            ActivityView activityView = Host.OnMain(() => page.FindByName<Grid>("AppGrid").Children.OfType<MenuView>().Single().FindByName<Grid>("MenuGrid").Children.OfType<ActivityView>().Single());
            Host.WaitFor(() => Host.OnMain(() => activityView.nextActivityContentView.IsVisible));
            Instrumentation instrumentation = new Instrumentation();

            Host.OnMain(() => instrumentation.CallActivityOnPause(Host.Activity));
            Assert.False(UpdateThreadActive());
            Host.WaitFor(() => DateTime.Now > due.AddSeconds(1));
            Host.OnMain(() => instrumentation.CallActivityOnResume(Host.Activity));
            Assert.True(UpdateThreadActive());
            Assert.True(Host.OnMain(() => activityView.currentActivityContentView.IsVisible));
            Host.WaitFor(() => Host.OnMain(() => QuestionView.Instance.IsVisible && QuestionView.Instance.FindByName<Label>("LabelQuestionTitle").Text == "Ready?"));
        }

        private static bool UpdateThreadActive()
        {
            object thread = typeof(ApplicationUpdateThread).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return Host.OnMain(() => (bool)typeof(ApplicationUpdateThread).GetField("activeThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(thread));
        }
    }
}
