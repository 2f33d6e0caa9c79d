/*
 * Drives the main screen's jobs end to end. Each test starts the app logged in through
 * Host.StartLoggedIn and then acts only as a user would, tapping views, toggling switches,
 * pressing hardware back and answering dialogs, all run on the emulated main thread through
 * Host.OnMain. Private fields of pages and managers are read by reflection through Field, and
 * server results are checked through the app's own HTTP calls or the records the backend
 * replacement keeps. The helpers at the end wrap recurring steps, and most of them wait for the
 * page or state they lead to, since navigation and syncs finish asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using common.Core;
using galsarex.Core;
using galsarex.HttpCalls;
using galsarex.Storage;
using galsarex.UI;
using galsarex.UI.EditActivity;
using galsarex.UI.IconNavigation;
using galsarex.UI.Menu;
using galsarex.UI.Menu.Profile;
using galsarex.UI.Menu.Profile.ProfileSettings;
using galsarex.UI.Menu.Schedule;
using galsarex.UI.Notification;
using galsarex.UI.Onboarding;
using galsarex.UI.Settings;
using galsarex.UI.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;
using AppResource = galsarex.translation.AppResource;
using UserSettings = common.Storage.UserSettings;

namespace galsarex.Tests
{
    // The main screen's jobs (issue 7, items 7-14), each from the start behind the licence check and
    // driven by the pages' own entries, switches and gestures (the user is an editor: the default).
    [Collection("app")]
    public class MainScreenJobsTests
    {
        /// <summary>
        /// Only stops a running app; setup and login happen in Start, through Host.StartLoggedIn.
        /// </summary>
        public MainScreenJobsTests()
        {
            Host.Stop();
        }

        // S30-S32: the category list from the icon service, a category, picking an icon (its image is
        // fetched), adding an own icon through the photo picker (it is compressed, uploaded and then
        // listed), deleting it.
        [Fact]
        public void Icons_CategoriesPickAddAndDeleteOwnIcons()
        {
            EditActivityView editor = OpenEditor(Start());
            // After a new start of the app's process, categories that failed to load while the
            // stored update token is the server's are downloaded again.
            Host.WaitFor(() => RepositoryPhone.Instance.LoadIconCategories()?.Count > 0);
            // Stored categories are cleared while the stored update token is set to the server's
            // current one, so the token alone would claim the categories are up to date.
            RepositoryPhone.Instance.SaveIconCategories(null);
            RepositoryPhone.Instance.SaveIconSettingsUpdateToken(HttpCategory.GetUpdateToken().Result);
            // Clearing IconsPage's static instance makes the next visit build the page anew, as
            // after a new start of the process.
            typeof(IconsPage).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The categories shown then come from a fresh download; picking an icon sets the
            // editor's chosen icon and fetches its image.
            IconImage toilet = PickIcon(editor, "bathroom", "toilet");
            Host.WaitFor(() => Field<string>(editor, "currentChosenIconId") == toilet.Icon.IconId && Phone.Instance.Repository.HasImage(toilet.Icon.IconId));

            // A photo over the 300 kB the app uploads as it is: red left, blue right, with grain.
            string photo = Path.Combine(Path.GetTempPath(), "galsarex-photo-" + Guid.NewGuid().ToString("N") + ".png");
            // 640 by 480 pixels, red on the left half and blue on the right, with per-pixel noise
            // so the lossless PNG stays large.
            SKBitmap picture = new SKBitmap(640, 480);
            // A fixed seed makes the same noise on every run, so the file size and the colour
            // checks below are repeatable.
            Random grain = new Random(1);
            for (int x = 0; x < 640; x++)
            {
                for (int y = 0; y < 480; y++)
                {
                    picture.SetPixel(x, y, x < 320 ? new SKColor((byte)(200 + grain.Next(40)), (byte)grain.Next(40), (byte)grain.Next(40))
                        : new SKColor((byte)grain.Next(40), (byte)grain.Next(40), (byte)(200 + grain.Next(40))));
                }
            }
            using (FileStream file = File.Create(photo))
            {
                // Checks the precondition that the PNG is over 300000 bytes, so the upload has to
                // take the compressing path.
                Assert.True(picture.Encode(file, SKEncodedImageFormat.Png, 100) && file.Length > 300000);
            }
            // The variable is set only while the picker taps run and is cleared right after them.
            Environment.SetEnvironmentVariable("GALSAREX_PHOTO_FILE", photo);
            IconsPage icons = OpenIcons(editor);
            AddIconButton add = Host.OnMain(() => All<AddIconButton>(icons).First());
            // Without the camera permission the tap asks for it (the user allows it); the next tap
            // opens the photo picker.
            bool asks = Tools.PermissionHandler.GetCameraPermission() != Tools.PermissionHandler.CameraPermission.Authorized;
            // Whether a permission request comes first was read before this tap, since the tap
            // itself can change it.
            Host.Tap(add);
            if (asks)
            {
                // After the user allows the camera, a second tap is needed to reach the picker.
                Host.WaitFor(() => Tools.PermissionHandler.GetCameraPermission() == Tools.PermissionHandler.CameraPermission.Authorized);
                Host.Tap(add);
            }
            Environment.SetEnvironmentVariable("GALSAREX_PHOTO_FILE", null);
            // The variable is cleared and the temp file deleted once the picker has been reached.
            File.Delete(photo);
            // The picker returns the user to the main page.
            Host.WaitForPage<AppPage>();
            string own = null;
            // own is assigned inside the condition, so when the wait ends it holds the single user
            // icon's id.
            Host.WaitFor(() => (own = HttpIcons.GetUserIcons().Result?.SingleOrDefault()?.IconId) != null);
            // The uploaded icon also becomes the editor's choice, and its image is stored on the
            // device.
            Host.WaitFor(() => Field<string>(editor, "currentChosenIconId") == own && Phone.Instance.Repository.HasImage(own));
            // The server got the photo compressed to a JPEG of its size, with its colours.
            byte[] uploaded = new HttpClient().GetByteArrayAsync(Host.Url + "/files/icons/" + own).Result;
            SKBitmap received = SKBitmap.Decode(uploaded);
            // 0xFF 0xD8 is the JPEG start-of-image marker; the decoded size must still be 640 by
            // 480.
            Assert.Equal(new[] { 0xFF, 0xD8, 640, 480 }, new[] { uploaded[0], uploaded[1], received.Width, received.Height });
            SKColor left = received.GetPixel(160, 240), right = received.GetPixel(480, 240);
            // Loose colour bounds allow for JPEG loss while still telling the red half from the
            // blue half; the message shows both pixels on failure.
            Assert.True(left.Red > 180 && left.Blue < 60 && right.Blue > 180 && right.Red < 60, left + " " + right);

            // A second own icon, uploaded with the app's call. An icon selected and then cancelled
            // is not deleted with the next selection.
            string other = HttpIcons.UploadImage(uploaded).Result.Icon.IconId;
            // The icons page was left after the earlier pick, so it is opened again from the
            // editor.
            icons = OpenIcons(editor);
            CategoryPreview mine = Host.OnMain(() => All<CategoryPreview>(icons).First(p => p.iconCategory.CategoryName == "user_icons"));
            // Waits until the user category lists both own icons before opening it.
            Host.WaitFor(() => Host.OnMain(() => mine.iconCategory.Icons.Count(i => i.IconId == own || i.IconId == other) == 2));
            CategoryPage category = OpenCategory(mine);
            // Own is selected and then the selection is cancelled; other is selected next and the
            // deletion confirmed, which must leave own on the server.
            Host.Tap(category.FindByName<Label>("DeleteIconsLabel"));
            Host.Tap(Host.OnMain(() => All<IconImage>(category).Single(i => i.Icon.IconId == own)));
            Host.Tap(category.FindByName<Label>("CancelDeleteSelectedLabel"));
            Host.Tap(category.FindByName<Label>("DeleteIconsLabel"));
            Host.Tap(Host.OnMain(() => All<IconImage>(category).Single(i => i.Icon.IconId == other)));
            Host.Tap(category.FindByName<Label>("ConfirmDeleteSelectedLabel"));
            // The view drops other before the server check that follows.
            Host.WaitFor(() => Host.OnMain(() => !All<IconImage>(category).Any(i => i.Icon.IconId == other)));
            Assert.Equal(new[] { own }, HttpIcons.GetUserIcons().Result.Select(i => i.IconId));

            Host.Tap(category.FindByName<Label>("DeleteIconsLabel"));
            Host.Tap(Host.OnMain(() => All<IconImage>(category).Single(i => i.Icon.IconId == own)));
            Host.Tap(category.FindByName<Label>("ConfirmDeleteSelectedLabel"));
            // With both own icons gone the user category shows no icons and the server lists none.
            Host.WaitFor(() => Host.OnMain(() => !All<IconImage>(category).Any()));
            Assert.Empty(HttpIcons.GetUserIcons().Result);

            // Hardware back pops the category and the icon page, one each, then closes the editor.
            Host.OnMain(() => Host.Activity.OnBackPressed());
            Assert.Same(icons, Host.WaitForPage<IconsPage>());
            // The second back pops the icons page; BackClosesEditor checks that a third closes the
            // editor.
            Host.OnMain(() => Host.Activity.OnBackPressed());
            BackClosesEditor(editor);
        }

        // S33: a colour picked for an emoji icon comes back to the editor.
        [Fact]
        public void ColourPicker_TheChosenColourComesBackToTheEditor()
        {
            EditActivityView editor = OpenEditor(Start());
            PickIcon(editor, "bathroom", "toilet");
            Frame pickColour = editor.FindByName<Frame>("PickColorFrame");
            // The colour frame only shows once an icon is picked, so the test waits for it.
            Host.WaitFor(() => Host.OnMain(() => pickColour.IsVisible));
            Host.Tap(pickColour);
            IconColorPickerPage picker = Host.WaitForPage<IconColorPickerPage>();
            // The swatch is found by its colour, the same hex colour checked in the editor below.
            Host.Tap(Host.OnMain(() => All<BoxView>(picker).First(b => b.Color == Color.FromHex("#7DBEA0"))));
            Host.WaitForPage<AppPage>();
            // The editor keeps the colour as an RGB integer, so #7DBEA0 becomes 0x7DBEA0.
            Assert.Equal(0x7DBEA0, Field<int>(editor, "progressBarColor"));
            Assert.Equal(Color.FromHex("#7DBEA0"), Host.OnMain(() => editor.FindByName<BoxView>("CurrentColorBoxView").Color));

            // Left with its back arrow, the page picks nothing; hardware back then closes the editor.
            Host.Tap(pickColour);
            Host.WaitForPage<IconColorPickerPage>();
            // Popping the navigation page stands for the page's own back arrow; the colour must
            // stay as it was.
            Host.OnMain(() => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PopAsync());
            BackClosesEditor(editor);
        }

        // O2: a question due now shows when the user comes back to the app; the answer is stored and
        // sent to the server; a question synced shortly before its start shows at its start.
        [Fact]
        public void Questions_ADueQuestionShows_AndTheAnswerIsStoredAndSent()
        {
            AppPage page = Start();
            string profileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            // The backend replacement makes a question for this profile that started a minute ago
            // and ends in an hour; its reply carries the new QuestionId.
            string questionId = (string)Post("/_standin/profiles/" + profileId + "/questions",
                new { Title = "Ready for school?", StartTime = DateTime.UtcNow.AddMinutes(-1), EndTime = DateTime.UtcNow.AddHours(1) })["QuestionId"];
            // Tapping the sync label fetches the question, which is then the last missed one.
            Sync(page, () => Phone.Instance.DaltavioQuestionManager.GetLastMissedQuestion()?.QuestionId == questionId);

            Android.App.Instrumentation os = new Android.App.Instrumentation();
            // Pause, stop, start and resume in this order are what the OS calls when the user
            // leaves the app and comes back.
            Host.OnMain(() => { os.CallActivityOnPause(Host.Activity); os.CallActivityOnStop(Host.Activity); os.CallActivityOnStart(Host.Activity); os.CallActivityOnResume(Host.Activity); });
            Host.WaitFor(() => Host.OnMain(() => page.questionView.IsVisible));
            Assert.Equal("Ready for school?", Host.OnMain(() => page.questionView.FindByName<Label>("LabelQuestionTitle").Text));
            // The sync the return started ends first; the app drops a sync asked for while one runs.
            Host.WaitForSync();
            // The answer button is clicked directly rather than through Host.Tap, so it is found
            // by its text "3".
            Host.OnMain(() => All<Button>(page.questionView).Single(b => b.Text == "3").SendClicked());

            // The question view hides at once, without waiting for the upload.
            Assert.False(Host.OnMain(() => page.questionView.IsVisible));
            // The answer has to reach both the server's records and the stored question.
            Host.WaitFor(() => (string)Host.Records()["Questions"].Single(q => (string)q["QuestionId"] == questionId).SelectToken("Answer.Value") == "3"
                && Equals("3", Phone.Instance.Repository.LoadQuestions().Single(q => q.QuestionId == questionId).Answer?.Value));

            // One synced by "right now" a few seconds before its start shows at its start.
            DateTime start = DateTime.UtcNow.AddSeconds(8);
            // Drops the sub-second ticks so the server and the app hold the same whole-second
            // start, for example x.734 s becomes x.000 s.
            start = start.AddTicks(-(start.Ticks % TimeSpan.TicksPerSecond));
            string soonId = (string)Post("/_standin/profiles/" + profileId + "/questions",
                new { Title = "Teeth brushed?", StartTime = start, EndTime = start.AddHours(1) })["QuestionId"];
            // The sync only stores the question, which is not yet due.
            Sync(page, () => Phone.Instance.Repository.LoadQuestions().Any(q => q.QuestionId == soonId));
            Host.WaitFor(() => Host.OnMain(() => page.questionView.IsVisible && page.questionView.FindByName<Label>("LabelQuestionTitle").Text == "Teeth brushed?"));
            // The view showed at the start, not before it.
            Assert.True(DateTime.UtcNow >= start);
        }

        // O1: the in-app overlays at their alarm times: halfway and done for the current activity,
        // reminder and countdown for the next; a tap closes one.
        [Fact]
        public void InAppNotifications_ShowAtTheirAlarmTimes_AndATapClosesOne()
        {
            AppPage page = Start();
            // A sync still running from the start would drop the one asked for below, so it has to
            // finish first.
            Host.WaitForSync();
            // t0 is 6 seconds ahead, leaving time to add both activities and sync before the first
            // alarm.
            DateTime t0 = DateTime.Now.AddSeconds(6);
            AddActivity("Homework", t0.AddSeconds(-7), t0.AddSeconds(9));                         // halfway t0+1, done t0+4
            DaltavioActivity next = AddActivity("Football", t0.AddSeconds(11), t0.AddMinutes(30));  // reminder t0+6, start t0+11
            // Synced once Football is the next activity.
            Sync(page, () => Phone.Instance.DaltavioSchedule.GetNextActivity()?.ActivityId == next.ActivityId);

            NotificationView view = page.notificationView;
            // A notification shows when the view is visible and both labels match the activity
            // title and the expected text.
            Func<string, string, bool> shows = (title, text) => Host.OnMain(() => view.IsVisible
                && view.FindByName<Label>("LabelNotificationActivity").Text == title && view.FindByName<Label>("LabelNotificationDescription").Text == text);
            // The waits run in order, so each overlay has to appear after the one before it.
            Host.WaitFor(() => shows("Homework", AppResource.Notification_Halfway));
            Host.WaitFor(() => shows("Homework", AppResource.Notification_Done));
            Host.WaitFor(() => shows("Football", AppResource.Notification_Reminder));
            Host.WaitFor(() => shows("Football", AppResource.Notification_Start));
            // A tap on the notification's icon closes the overlay.
            Host.Tap(view.FindByName<Image>("ImageNotificationIcon"));
            Host.WaitFor(() => !Host.OnMain(() => view.IsVisible));
        }

        // S35, S36: notification and sync settings are stored, and notifications and background
        // updates are set up again.
        [Fact]
        public void NotificationAndSyncSettings_AreStoredAndSetUpAgain()
        {
            // Settings are stored on the device and shared with later tests, so the old values are
            // put back in finally.
            UserSettings before = RepositoryPhone.Instance.LoadUserSettings();
            try
            {
                AppPage page = Start();
                // An activity an hour ahead gives pending notifications that the switches can then
                // remove.
                AddActivity("Piano", DateTime.Now.AddHours(1), DateTime.Now.AddHours(2));
                // Waits for the sync to schedule the done notification.
                Sync(page, () => PendingNotifications().Contains(NotificationObject.ActivityDone));

                ProfileView profile = OpenProfileTab(page);
                // The tap recognizer sits on the label's parent, and Host.Tap uses a view's first
                // recognizer.
                Host.Tap(profile.FindByName<Label>("NotificationsSettingsLabel").Parent as View);
                NotificationSettingsPage notifications = Host.WaitForPage<NotificationSettingsPage>();
                // Switching done off is stored at once and removes only the done notification;
                // halfway stays pending.
                Toggle(notifications, "SwitchAllowActivityDoneBannerNotifications", false);
                Assert.False(RepositoryPhone.Instance.LoadUserSettings().AllowActivityDoneBannerNotifications);
                Host.WaitFor(() => !PendingNotifications().Contains(NotificationObject.ActivityDone));
                Assert.Contains(NotificationObject.ActivityHalfway, PendingNotifications());
                // Deactivating all turns the other banner settings off and leaves no notification
                // pending.
                Toggle(notifications, "SwitchDeactivateAllBannerNotifications", true);
                UserSettings stored = RepositoryPhone.Instance.LoadUserSettings();
                Assert.False(stored.AllowActivityReminderBannerNotifications || stored.AllowActivityStartBannerNotifications || stored.AllowActivityHalfwayBannerNotifications);
                Host.WaitFor(() => PendingNotifications().Count == 0);
                Toggle(notifications, "SwitchAllowVibrationsWithinApp", true);
                Toggle(notifications, "SwitchAllowVibrationsOutsiteApp", true);
                Assert.True(RepositoryPhone.Instance.LoadUserSettings().AllowInternalVibrations && RepositoryPhone.Instance.LoadUserSettings().AllowExternalVibrations);

                // Back returns to the profile tab, where the sync settings label is.
                Host.OnMain(() => Host.Activity.OnBackPressed());
                Host.Tap(profile.FindByName<Label>("SyncSettingsLabel").Parent as View);
                SyncSettingsPage sync = Host.WaitForPage<SyncSettingsPage>();
                // Never leaves no pending intent for background updates.
                ChooseFrequency(sync, AppResource.Phone_Settings_BackgroundFrequency_Never);
                Assert.Equal(UserSettings.UpdateFrequency.Never, RepositoryPhone.Instance.LoadUserSettings().BackgroundUpdateFrequency);
                Assert.Empty(Field<HashSet<Android.App.PendingIntent>>(Phone.Instance.BackgroundUpdateManager, "pendingIntents"));
                // The count before switching to 12 hours, so the next assert can tell whether
                // exactly one update was scheduled.
                int scheduled = Field<int>(Phone.Instance.BackgroundUpdateManager, "updateCount");
                ChooseFrequency(sync, AppResource.Phone_Settings_BackgroundFrequency_12hour);
                Assert.Equal(UserSettings.UpdateFrequency.TwelveHours, RepositoryPhone.Instance.LoadUserSettings().BackgroundUpdateFrequency);
                Assert.Equal(AppResource.Phone_Settings_BackgroundFrequency_12hour_Current, Host.OnMain(() => sync.FindByName<Label>("LabelCurrentBackgroundUpdatesSetting").Text));
                // Choosing 12 hours schedules exactly one more background update.
                Assert.Equal(scheduled + 1, Field<int>(Phone.Instance.BackgroundUpdateManager, "updateCount"));
            }
            finally
            {
                RepositoryPhone.Instance.SaveUserSettings(before);
            }
        }

        // S38-S41: contact us and the web portal open their addresses, rate the app opens the store,
        // try onboarding opens it.
        [Fact]
        public void ProfileTab_ContactPortalRateAndOnboarding()
        {
            AppPage page = Start();
            ProfileView profile = OpenProfileTab(page);
            // Drains intents left by earlier steps, so each TryTake below sees only the intent its
            // own tap starts.
            while (Android.Content.Context.Started.TryTake(out _)) { }

            Host.Tap(profile.FindByName<Label>("LinkFacebookLabel").Parent as View);
            // Waits up to Host.Timeout for the tap to start an intent.
            Assert.True(Android.Content.Context.Started.TryTake(out string contact, Host.Timeout));
            // An intent is recorded as its action followed by its data.
            Assert.Equal("android.intent.action.VIEW fb://page/000000000000000", contact);

            Host.Tap(profile.FindByName<Label>("RateDaltavioLabel").Parent as View);
            Assert.True(Android.Content.Context.Started.TryTake(out string rate, Host.Timeout));
            Assert.Equal("android.intent.action.VIEW market://details?id=com.galsarex.android", rate);

            Host.Tap(profile.FindByName<Label>("VisitWebpageLabel").Parent as View);
            // The portal opens in the app's own WebPage, not through an intent.
            WebPage portal = Host.WaitForPage<WebPage>();
            Assert.Equal("https://portal.planner.example/calendar", Host.OnMain(() => ((UrlWebViewSource)portal.FindByName<WebView>("WebViewObject").Source).Url));

            // Back leaves the web page for the main page, whose profile tab still holds the
            // onboarding label.
            Host.OnMain(() => Host.Activity.OnBackPressed());
            Host.WaitForPage<AppPage>();
            Host.Tap(profile.FindByName<Label>("TryOnboardingLabel").Parent as View);
            Host.WaitForPage<OnboardingPage>();
        }

        // S43: the onboarding pages, then a morning routine the server makes, shown in my day after
        // the sync.
        [Fact]
        public void Onboarding_PagesThenARoutineShownInMyDay()
        {
            AppPage page = Start();
            string profileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            Host.Tap(OpenProfileTab(page).FindByName<Label>("TryOnboardingLabel").Parent as View);
            OnboardingPage onboarding = Host.WaitForPage<OnboardingPage>();
            CarouselView.FormsPlugin.Abstractions.CarouselViewControl carousel = onboarding.FindByName<CarouselView.FormsPlugin.Abstractions.CarouselViewControl>("CarouselOnboardingControl");
            // The next button is a private grid, reached by reflection.
            Grid next = Field<Grid>(onboarding, "nextButtonGrid");
            // Each of five taps on next moves the carousel one position, from 0 to 5, and every
            // position before the last holds an OnboardingView.
            for (int i = 1; i <= 5; i++)
            {
                Assert.IsType<OnboardingView>(Host.OnMain(() => carousel.Content));
                Host.Tap(next);
                Assert.Equal(i, Host.OnMain(() => carousel.Position));
            }
            OnboardingLastView last = Assert.IsType<OnboardingLastView>(Host.OnMain(() => carousel.Content));

            // Choosing the morning routine returns to the main page with the schedule tab shown.
            Host.Tap(last.FindByName<Label>("MorningLabel").Parent as View);
            Host.WaitForPage<AppPage>();
            MenuView menu = Field<MenuView>(page, "menuView");
            Assert.True(menu.scheduleViewShown);
            List<string> routine = null;
            // The server makes the routine: the wait ends when five series for this profile are
            // recorded, and their titles are kept.
            Host.WaitFor(() => (routine = Host.Records()["Series"].Where(s => (string)s["ProfileId"] == profileId).Select(s => (string)s["Title"]).ToList()).Count == 5);
            // The visible schedule items, compared as sorted titles, must match the server's
            // routine once the sync has run.
            Host.WaitFor(() => Host.OnMain(() => All<ScheduleItem>(menu.ScheduleView).Where(item => item.IsVisible && item.Activity != null).Select(item => item.Activity.Title).OrderBy(t => t).SequenceEqual(routine.OrderBy(t => t))));
        }

        // The settings page nothing in the app opens: it opens when called, and its switches store
        // their values.
        [Fact]
        public void SettingsPage_OpensAndItsSwitchesStoreTheirValues()
        {
            // Saved so that the toggles below do not carry into later tests.
            UserSettings before = RepositoryPhone.Instance.LoadUserSettings();
            try
            {
                Start();
                // The page is opened by calling PageManager directly.
                Host.OnMain(() => PageManager.Instance().SwitchToSettingsPage());
                SettingsPage settings = Host.WaitForPage<SettingsPage>();
                Toggle(settings, "SwitchAllowActivityReminderBannerNotifications", false);
                Toggle(settings, "SwitchAllowActivityStartedBannerNotifications", false);
                Toggle(settings, "SwitchAllowActivityHalfwayBannerNotifications", false);
                Toggle(settings, "SwitchAllowVibrationsWithinApp", true);
                Toggle(settings, "SwitchAllowVibrationsOutsiteApp", true);
                UserSettings stored = RepositoryPhone.Instance.LoadUserSettings();
                Assert.False(stored.AllowActivityReminderBannerNotifications || stored.AllowActivityStartBannerNotifications || stored.AllowActivityHalfwayBannerNotifications);
                // Switches not touched keep their values, and the two vibration switches are on.
                Assert.True(stored.AllowActivityDoneBannerNotifications && stored.AllowInternalVibrations && stored.AllowExternalVibrations);
                Toggle(settings, "SwitchAllowActivityDoneBannerNotifications", false);
                Assert.False(RepositoryPhone.Instance.LoadUserSettings().AllowActivityDoneBannerNotifications);
                // With every banner switch off, the deactivate-all switch shows as on.
                Assert.True(Host.OnMain(() => settings.FindByName<Switch>("SwitchDeactivateAllBannerNotifications").IsToggled));
            }
            finally
            {
                RepositoryPhone.Instance.SaveUserSettings(before);
            }
        }

        private static AppPage Start()
        {
            // Fails the test unless the logged-in start lands on the main page.
            return Assert.IsType<AppPage>(Host.StartLoggedIn());
        }

        private static T Field<T>(object owner, string name)
        {
            // Finds a public or non-public instance field by exact name on the runtime type; a
            // wrong name leaves GetField null and throws.
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        private static void Toggle(Page page, string name, bool on)
        {
            // Setting IsToggled on the main thread fires the switch's handlers as a user's toggle
            // would.
            Host.OnMain(() => page.FindByName<Switch>(name).IsToggled = on);
        }

        private static IEnumerable<T> All<T>(Element root)
        {
            // Every descendant of the given type, in Descendants order.
            return root.Descendants().OfType<T>();
        }

        private static JObject Post(string path, object body)
        {
            // Sends the object as JSON, asserts a success status and returns the parsed reply.
            HttpResponseMessage response = new HttpClient().PostAsync(Host.Url + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result;
            Assert.True(response.IsSuccessStatusCode);
            return JObject.Parse(response.Content.ReadAsStringAsync().Result);
        }

        // An activity of the current profile on the server, put there with the app's own call.
        private static DaltavioActivity AddActivity(string title, DateTime start, DateTime end)
        {
            // Belongs to the current profile, so Start must have run first.
            DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity(Phone.Instance.ProfileManager.GetCurrentProfileId());
            activity.Title = title;
            activity.StartTime = start;
            activity.EndTime = end;
            activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
            // Start, halfway and before-end notifications are switched on so the overlays have
            // alarms to show.
            activity.EnableNotifyStart = activity.EnableNotifyHalfway = activity.EnableNotifyBeforeEnd = true;
            Assert.True(HttpAddActivity.AddActivity(activity).Result);
            return activity;
        }

        // The user taps "right now", which syncs.
        private static void Sync(AppPage page, Func<bool> synced)
        {
            // The tap goes to the sync label's parent, which holds the recognizer; only one sync
            // runs at a time, and Host.Tap waits for any running one first.
            Host.Tap(Field<MenuView>(page, "menuView").FindByName<Label>("LabelSyncButton").Parent as View);
            Host.WaitFor(synced);
        }

        private static List<string> PendingNotifications()
        {
            // Reads the type of each key in the notification manager's private pending dictionary.
            return Field<System.Collections.Concurrent.ConcurrentDictionary<NotificationObject, byte>>(Phone.Instance.NotificationManager, "pendingNotifications").Keys.Select(n => n.type).ToList();
        }

        // The editor, opened by the add button of the main page.
        private static EditActivityView OpenEditor(AppPage page)
        {
            MenuView menu = Field<MenuView>(page, "menuView");
            // The tap on the add image makes the editor visible on the main page instead of
            // opening a new page.
            Host.Tap(Field<Image>(menu, "addActivityImage"));
            EditActivityView editor = Field<EditActivityView>(menu, "editActivityView");
            Host.WaitFor(() => Host.OnMain(() => editor.IsVisible));
            return editor;
        }

        // Back on the main page, one hardware back closes the editor and the page stays.
        private static void BackClosesEditor(EditActivityView editor)
        {
            AppPage page = Host.WaitForPage<AppPage>();
            Host.OnMain(() => Host.Activity.OnBackPressed());
            // The editor hides and the main page stays the page shown.
            Assert.False(Host.OnMain(() => editor.IsVisible));
            Assert.Same(page, Host.Shown());
        }

        private static ProfileView OpenProfileTab(AppPage page)
        {
            MenuView menu = Field<MenuView>(page, "menuView");
            Host.Tap(menu.FindByName<Label>("LabelProfileButton").Parent as View);
            // The tab switch is synchronous: the flag is checked right after the tap without
            // waiting.
            Assert.True(menu.profileViewShown);
            return Field<ProfileView>(menu, "ProfileView");
        }

        private static IconsPage OpenIcons(EditActivityView editor)
        {
            Host.Tap(editor.FindByName<Grid>("IconGrid").Parent as View);
            IconsPage icons = Host.WaitForPage<IconsPage>();
            // Waits until at least 15 category previews have icons, so the categories are loaded
            // before anything is tapped.
            Host.WaitFor(() => Host.OnMain(() => All<CategoryPreview>(icons).Count(p => p.iconCategory.Icons.Count > 0) >= 15));
            return icons;
        }

        // A category opens at most once a second (CategoryPreview's guard against quick taps).
        private static CategoryPage OpenCategory(CategoryPreview preview)
        {
            // A tap within a second of the last is ignored, so the tap is repeated until the
            // category page shows.
            Host.WaitFor(() =>
            {
                Host.Tap(preview);
                return Host.Shown() is CategoryPage;
            });
            return (CategoryPage)Host.Shown();
        }

        private static IconImage PickIcon(EditActivityView editor, string categoryName, string iconName)
        {
            IconsPage icons = OpenIcons(editor);
            CategoryPage category = OpenCategory(Host.OnMain(() => All<CategoryPreview>(icons).First(p => p.iconCategory.CategoryName == categoryName)));
            // The icon is matched by name, the first with that name in the category.
            IconImage icon = Host.OnMain(() => All<IconImage>(category).First(i => i.Icon.Name == iconName));
            Host.Tap(icon);
            // Picking returns to the main page.
            Host.WaitForPage<AppPage>();
            return icon;
        }

        // The action sheet of the frequency; another dialog open (the first visit's onboarding offer) is declined.
        private static void ChooseFrequency(SyncSettingsPage page, string choice)
        {
            // The tap opens the frequency's action sheet, possibly after other alerts.
            Host.Tap(page.FindByName<Label>("LabelBackgroundUpdatesChange"));
            object dialog;
            // Alerts are answered with true until a dialog that is not an alert arrives; if none
            // arrives within the timeout, dialog stays null and the IsType check below fails.
            while (Dialogs.Open.TryTake(out dialog, Host.Timeout) && dialog is AlertArguments alert)
            {
                alert.SetResult(true);
            }
            // Read before choosing, so the wait below can tell when the label changes.
            string shown = Host.OnMain(() => page.FindByName<Label>("LabelCurrentBackgroundUpdatesSetting").Text);
            Assert.IsType<ActionSheetArguments>(dialog).SetResult(choice);
            Host.WaitFor(() => Host.OnMain(() => page.FindByName<Label>("LabelCurrentBackgroundUpdatesSetting").Text) != shown);
        }
    }
}
