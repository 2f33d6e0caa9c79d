/*
 * UI tests that drive the running app's main page through the Host helper, which runs UI work on
 * the main thread, polls with WaitFor and taps views. Each test seeds activities on the backend
 * with HttpAddActivity or Put, then taps the sync tab so the phone loads them. It then checks the
 * views and the backend's stored Series and Feedback records, which are filtered to the current
 * profile. The page and menu fields are set by the constructor and shared by every helper. The
 * usual order is Put, then a sync, then the "My day" tab, then swipes, taps and dialog answers.
 */
using System;
using System.Linq;
using common.Core;
using galsarex.android;
using galsarex.android.Main.CustomViews;
using galsarex.HttpCalls;
using galsarex.UI;
using galsarex.Core;
using galsarex.UI.Banner;
using galsarex.UI.Carousel;
using galsarex.UI.EditActivity;
using galsarex.UI.IconNavigation;
using galsarex.UI.Menu;
using galsarex.UI.Menu.Activity;
using galsarex.UI.Menu.Schedule;
using galsarex.translation;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace galsarex.Tests
{
    // The main screen's schedule jobs (right now, early start/end, my day, the activity editor and
    // the swipe actions), from the start behind the licence check against the backend replacement.
    [Collection("app")]
    public class ScheduleJobsTests
    {
        /// <summary>
        /// The logged-in AppPage; the early start/end overlay and its buttons are read from it.
        /// </summary>
        private AppPage page;
        /// <summary>
        /// The single MenuView in AppGrid; tabs, the schedule view, the admin "+" and the editor
        /// are all found through it.
        /// </summary>
        private MenuView menu;

        /// <summary>
        /// xUnit builds a new instance for each fact, so every test starts the app logged in with
        /// fresh page and menu fields.
        /// </summary>
        public ScheduleJobsTests()
        {
            // The Android setup runs on the main thread before the app is started.
            Host.OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
            Page shown = Host.StartLoggedIn();
            // The app's first start shows the intro carousel instead, once.
            page = Assert.IsType<AppPage>(shown is CarouselIntroPage ? Host.StartLoggedIn() : shown);
            // Single fails the test if AppGrid holds no MenuView or more than one.
            menu = Host.OnMain(() => page.FindByName<Grid>("AppGrid").Children.OfType<MenuView>().Single());
        }

        // S18, S22-S24: with nothing planned "Right now" shows the no-activity view; a tap on the tab
        // syncs, and it shows the next activity, then the current one with its times, time left
        // and progress.
        [Fact]
        public void RightNow_ShowsNoThenNextThenCurrentActivity_ATapSyncs()
        {
            // The ActivityView sits in MenuGrid; nothing has been put yet, so the no-activity view
            // is the expected first state.
            ActivityView view = Host.OnMain(() => menu.FindByName<Grid>("MenuGrid").Children.OfType<ActivityView>().Single());
            Host.WaitFor(() => Host.OnMain(() => view.noActivityContentView.IsVisible));

            // now is taken once so the HH:mm strings expected below match the times that were put.
            DateTime now = DateTime.Now;
            // School starts 30 minutes from now, so it can only be the next activity, not the
            // current one.
            Put("School", now.AddMinutes(30), now.AddMinutes(90));
            // The new activity only reaches the view after a sync; the wait below depends on this
            // tap.
            TapTab("LabelSyncButton");
            Host.WaitFor(() => Host.OnMain(() => view.nextActivityContentView.IsVisible));
            Host.OnMain(() => Assert.Equal("School", view.nextActivityContentView.FindByName<Label>("LabelNextActivityName").Text));

            // Breakfast runs from 10 minutes ago to 20 minutes ahead, so it is current and takes
            // priority over School.
            Put("Breakfast", now.AddMinutes(-10), now.AddMinutes(20));
            TapTab("LabelSyncButton");
            Host.WaitFor(() => Host.OnMain(() => view.currentActivityContentView.IsVisible));
            Host.OnMain(() =>
            {
                CurrentActivityContentView current = view.currentActivityContentView;
                Assert.False(view.nextActivityContentView.IsVisible || view.noActivityContentView.IsVisible);
                Assert.Equal("Breakfast", current.FindByName<Label>("LabelActivityTitel").Text);
                Assert.Equal(now.AddMinutes(-10).ToString("HH:mm"), current.FindByName<Label>("LabelActivityTimeSpanBegin").Text);
                Assert.Equal(now.AddMinutes(20).ToString("HH:mm"), current.FindByName<Label>("LabelActivityTimeSpanEnd").Text);
                // Only the end of the text is compared, so the time-left figure in front, which
                // changes as the test runs, does not matter.
                Assert.EndsWith(AppResource.CurrentActivity_Left, current.FindByName<Label>("LabelActivityTimeLeft").Text);
                // 10 of 30 minutes have passed, which is about 0.33; the range 0.3 to 0.4 leaves
                // room for the seconds that pass before the check.
                Assert.InRange(current.FindByName<ProgressBar>("ProgressBar").Progress, 0.3, 0.4);
            });
        }

        // S25: End early asks first; Cancel sends nothing, Confirm sends the early end and the next
        // activity shows, whose Start early sends an early start.
        [Fact]
        public void EarlyEndAndStart_ConfirmSendsTheFeedback_CancelSendsNothing()
        {
            DateTime now = DateTime.Now;
            // early: true allows both early start and early end on both activities.
            DaltavioActivity current = Put("Breakfast", now.AddMinutes(-10), now.AddMinutes(20), early: true);
            DaltavioActivity next = Put("School", now.AddMinutes(30), now.AddMinutes(90), early: true);
            TapTab("LabelSyncButton");
            ActivityView view = Host.OnMain(() => menu.FindByName<Grid>("MenuGrid").Children.OfType<ActivityView>().Single());
            Host.WaitFor(() => Host.OnMain(() => view.currentActivityContentView.IsVisible));

            // The end-early button is found inside the ActivityIconView in CurrentActivityGrid.
            Button endEarly = Host.OnMain(() => view.currentActivityContentView.FindByName<Grid>("CurrentActivityGrid").Children.OfType<ActivityIconView>().Single().FindByName<Button>("EndActivityButton"));
            Host.OnMain(() => endEarly.SendClicked());
            // The overlay is checked without a wait, so the click is expected to show it at once.
            Assert.True(Host.OnMain(() => page.earlyStartEndActivityView.IsVisible));
            // Cancel closes the overlay; the Feedback count of 1 after the later Confirm shows
            // Cancel sent nothing.
            OverlayButton(0).SendClicked();
            Assert.False(Host.OnMain(() => page.earlyStartEndActivityView.IsVisible));

            Host.OnMain(() => endEarly.SendClicked());
            OverlayButton(1).SendClicked();
            // Feedback records are read in stored order, so index 0 is the early end and index 1
            // is the later early start.
            Host.WaitFor(() => Feedback().Count == 1);
            Assert.Equal(current.ActivityId, (string)Feedback()[0]["ActivityId"]);
            Assert.Equal((int)FeedbackItem.FeedbackType.ActivityEarlyEnd, (int)Feedback()[0]["Type"]);

            // Once Breakfast has ended early, School is expected to show as the next activity.
            Host.WaitFor(() => Host.OnMain(() => view.nextActivityContentView.IsVisible));
            Host.OnMain(() => view.nextActivityContentView.FindByName<Button>("StartActivityButton").SendClicked());
            // Confirm on the same overlay, which here asks about the early start.
            OverlayButton(1).SendClicked();
            Host.WaitFor(() => Feedback().Count == 2);
            Assert.Equal(next.ActivityId, (string)Feedback()[1]["ActivityId"]);
            Assert.Equal((int)FeedbackItem.FeedbackType.ActivityEarlyStart, (int)Feedback()[1]["Type"]);
        }

        // S26, S27: "My day" lists today's activities from the stored schedule, another day of the
        // week strip comes from the server, and a tap expands an item (or compresses an expanded
        // one); a row whose new activity's icon is not on the phone shows the default icon.
        [Fact]
        public void MyDay_ListsTodayAndAnotherDayFromTheServer_AnItemExpands()
        {
            // Swim practice runs from midnight to an hour from now, so it is the running activity.
            DaltavioActivity swim = Put("Swim practice", DateTime.Today, DateTime.Now.AddHours(1));
            // Downloads swim's icon to the phone, so its row has an image, unlike lunch's later
            // one.
            Assert.True(Phone.Instance.WebApiManager.GetImage(swim.Icon.Url, swim.IconId).Result);
            Put("Breakfast", DateTime.Today.AddHours(7), DateTime.Today.AddHours(8));
            DaltavioActivity lunch = Put("Lunch", DateTime.Today.AddHours(12), DateTime.Today.AddHours(13));
            // Days since Monday are (DayOfWeek + 6) % 7, which is 0 on Monday and 6 on Sunday. On
            // a Wednesday, 7 - 2 = 5 days gives next Monday; on a Monday it gives 7, so the date
            // is never today.
            DateTime monday = DateTime.Today.AddDays(7 - ((int)DateTime.Today.DayOfWeek + 6) % 7);
            Put("Swimming", monday.AddHours(16), monday.AddHours(17));
            // The titles are listed in start order: 0:00, 7:00 and 12:00.
            ShowMyDay("Swim practice", "Breakfast", "Lunch");
            ScheduleView schedule = menu.ScheduleView;

            // The running activity's row shows expanded, and a row a refresh compressed shows
            // compressed: the first tap flips each.
            Assert.True(Expanded(Item("Swim practice")));
            // The running row is already expanded, so the first tap compresses it and TapExpands
            // returns false.
            Assert.False(TapExpands(Item("Swim practice")));
            Assert.True(TapExpands(Item("Breakfast")));
            TapTab("LabelScheduleButton");
            // Waits for the refresh that follows the tab tap to show Breakfast compressed again.
            Host.WaitFor(() => Titles(schedule).Length == 3 && !Expanded(Item("Breakfast")));
            Assert.True(TapExpands(Item("Breakfast")));

            // Another editor makes lunch "Board games" with an icon the phone does not have yet:
            // the row shows the default icon, not lunch's.
            Grid icon = Item("Lunch").FindByName<Grid>("IconGrid");
            // Waits until lunch's row has an image, so a row without one later shows the new icon
            // was not found on the phone.
            Host.WaitFor(() => Host.OnMain(() => icon.Children.OfType<Image>().Any()));
            lunch.Title = "Board games";
            // A fresh Guid in both icon id fields gives an icon the phone has not downloaded.
            lunch.IconId = lunch.Icon.IconId = Guid.NewGuid().ToString();
            // The update goes straight to the backend, as another editor's change would.
            Assert.True(HttpAddActivity.UpdateActivity(lunch).Result);
            TapTab("LabelSyncButton");
            TapTab("LabelScheduleButton");
            // Passes only for a visible row with the new title and no Image in its IconGrid.
            Host.WaitFor(() => Host.OnMain(() => schedule.FindByName<StackLayout>("ScheduleStackLayout").Children.OfType<ScheduleItem>().Any(i => i.IsVisible
                && i.FindByName<Label>("LabelActivityName").Text == "Board games" && !i.FindByName<Grid>("IconGrid").Children.OfType<Image>().Any())));

            ScheduleHeader header = schedule.ScheduleHeader;
            // ">" moves the week strip forward, and Date1Label is then expected to be next Monday,
            // which the date check below confirms.
            Host.Tap(Host.OnMain(() => header.FindByName<Grid>("DateButtonsGrid").Children.OfType<Label>().Single(l => l.Text == ">")));
            Host.Tap(Host.OnMain(() => header.FindByName<Label>("Date1Label")));
            Host.WaitFor(() => Titles(schedule).SequenceEqual(new[] { "Swimming" }));
            Assert.Equal(monday, Host.OnMain(() => header.GetCurrentDate()));

            // Single: Swimming is the only activity put on that Monday.
            ScheduleItem item = Items(schedule).Single();
            Assert.False(Host.OnMain(() => item.FindByName<Label>("LabelActivitDescriptionFull").IsVisible));
            Host.Tap(Host.OnMain(() => item.FindByName<View>("FrameItem")));
            Host.OnMain(() =>
            {
                Assert.True(item.FindByName<Label>("LabelActivitDescriptionFull").IsVisible);
                Assert.False(item.FindByName<Label>("LabelActivitDescriptionOneLine").IsVisible);
            });
        }

        // S20, S29, S30: an editor's "+" opens the editor; OK with an empty title is refused with a
        // banner; with a title, times, a daily repeat, an icon and a colour OK stores the activity
        // on the server, and after the sync it is in my day.
        [Fact]
        public void CreateActivity_AsEditor_StoresItAndShowsItInMyDay_AnEmptyTitleIsRefused()
        {
            // OpenEditor gives the user editor rights, syncs and taps "+".
            EditActivityView editor = OpenEditor();
            // A banner still on screen drops a new one, so the user taps again until the message shows.
            Host.WaitFor(() =>
            {
                // Each try taps OK again; the loop ends once the missing-title message is the
                // banner's text.
                Host.Tap(Host.OnMain(() => editor.FindByName<Label>("OkButtonLabel").Parent));
                return Host.OnMain(() => Banner() == AppResource.Phone_Alert_MissingTitle);
            });
            // The refused OK leaves the editor open.
            Assert.True(Host.OnMain(() => editor.IsVisible));

            Host.OnMain(() => editor.FindByName<Entry>("ActivityTitleEntry").Text = "Piano");
            // 21:15 to 21:45 today, checked later as 21.25 and 21.75 hours.
            PickTime(editor, "Start", new TimeSpan(21, 15, 0));
            PickTime(editor, "End", new TimeSpan(21, 45, 0));
            Host.Tap(Host.OnMain(() => editor.FindByName<Label>("RepeatingLabel").Parent));
            // Sheet takes the repeat choice sheet, and SetResult answers it as the user's pick.
            Sheet().SetResult(AppResource.Phone_EditActivity_Repeat_Daily);
            Host.WaitFor(() => Host.OnMain(() => editor.FindByName<Label>("RepeatSettingLabel").Text == AppResource.Phone_EditActivity_Repeat_Daily));

            Host.Tap(Host.OnMain(() => editor.FindByName<Label>("ChooseIconLabel").Parent));
            IconsPage icons = Host.WaitForPage<IconsPage>();
            // Waits for more than one category preview so the list has loaded before Last picks
            // from it.
            Host.WaitFor(() => Host.OnMain(() => icons.FindByName<StackLayout>("CategoryStacklayout").Children.OfType<CategoryPreview>().Count() > 1));
            Host.Tap(Host.OnMain(() => icons.FindByName<StackLayout>("CategoryStacklayout").Children.OfType<CategoryPreview>().Last()));
            CategoryPage category = Host.WaitForPage<CategoryPage>();
            // The first IconImage on the category page; its IconId is checked against the stored
            // record.
            IconImage icon = Host.OnMain(() => ((IElementController)category).Descendants().OfType<IconImage>().First());
            Host.Tap(icon);
            // Picking the icon returns to the AppPage, where the colour frame then shows.
            Host.WaitForPage<AppPage>();
            Host.WaitFor(() => Host.OnMain(() => editor.FindByName<View>("PickColorFrame").IsVisible));
            Host.Tap(Host.OnMain(() => editor.FindByName<View>("PickColorFrame")));
            IconColorPickerPage colors = Host.WaitForPage<IconColorPickerPage>();
            // Picks the colour box whose colour is #CE696A.
            Host.Tap(Host.OnMain(() => ((IElementController)colors).Descendants().OfType<BoxView>().First(b => b.Color == Color.FromHex("#CE696A"))));
            Host.WaitForPage<AppPage>();

            Host.Tap(Host.OnMain(() => editor.FindByName<Label>("OkButtonLabel").Parent));
            // Exactly one series record for this profile means OK stored the activity once.
            Host.WaitFor(() => Series().Count == 1);
            JObject stored = (JObject)Series()[0];
            Assert.Equal("Piano", (string)stored["Title"]);
            Assert.Equal(icon.Icon.IconId, (string)stored["IconId"]);
            // The colour is stored as the integer of its RGB hex value.
            Assert.Equal(0xCE696A, (int)stored["ProgressBarColor"]);
            Assert.Equal((int)DaltavioActivity.RepeatSettings.Daily, (int)stored["ActivitySchedule"]["RepeatSettings"]);
            // Stored times are converted to local time before they are compared with today's
            // 21:15.
            Assert.Equal(DateTime.Today.AddHours(21.25), ((DateTime)stored["StartTime"]).ToLocalTime());
            Assert.Equal(DateTime.Today.AddHours(21.75), ((DateTime)stored["EndTime"]).ToLocalTime());

            TapTab("LabelScheduleButton");
            Host.WaitFor(() => Titles(menu.ScheduleView).Contains("Piano"));
        }

        // S28, S29: an editor swipes an item and taps Edit; a one-off is updated as it is, a
        // repeating one asks, and "this and following" splits its series from today on.
        [Fact]
        public void EditActivity_OneOffAndRepeatingThisAndFollowing()
        {
            // Editor rights, which the swipe's edit and delete buttons rely on here.
            Host.OnMain(() => AdminManager.Instance().SetAdminUser(true));
            Put("Dentist", DateTime.Today.AddHours(8), DateTime.Today.AddHours(9));
            // Homework began yesterday and repeats daily, so today's occurrence runs from 17:00 to
            // 18:00.
            Put("Homework", DateTime.Today.AddDays(-1).AddHours(17), DateTime.Today.AddDays(-1).AddHours(18), DaltavioActivity.RepeatSettings.Daily);
            ShowMyDay("Dentist", "Homework");

            // A one-off is updated with no sheet, so the rename alone gives "Doctor".
            Rename(SwipeTo(Item("Dentist"), "edit"), "Doctor");
            Host.WaitFor(() => Titles(menu.ScheduleView).SequenceEqual(new[] { "Doctor", "Homework" }));

            // Cancel and a dismissal store nothing, and the app keeps the activity as stored.
            foreach (string cancel in new[] { AppResource.General_Cancel, null })
            {
                // The end is moved to 17:30 too, so a kept end of 18:00 shows the change was
                // dropped.
                EditActivityView editor = Rename(SwipeTo(Item("Homework"), "edit"), "Homework EDITED", new TimeSpan(17, 30, 0));
                // A null result stands for a dismissed sheet.
                Sheet().SetResult(cancel);
                Host.WaitFor(() => !Host.OnMain(() => editor.IsVisible));
                // Index 1 is Homework, since Dentist at 8:00 comes first in today's list.
                DaltavioActivity kept = Phone.Instance.DaltavioSchedule.GetActivitiesForToday()[1];
                Assert.Equal(("Homework", DateTime.Today.AddHours(18)), (kept.Title, kept.EndTime));
                TapTab("LabelScheduleButton");
                Assert.Equal(new[] { "Doctor", "Homework" }, Titles(menu.ScheduleView));
                // The server still has the same two series under their old titles.
                Assert.Equal(new[] { "Doctor", "Homework" }, Series().Select(a => (string)a["Title"]).OrderBy(t => t));
            }

            Rename(SwipeTo(Item("Homework"), "edit"), "Reading");
            // The option the test expects to split the series from today on.
            Sheet().SetResult(AppResource.Phone_UpdateRepeating_OptionTwo);
            Host.WaitFor(() => Titles(menu.ScheduleView).SequenceEqual(new[] { "Doctor", "Reading" }));
            JArray series = Series();
            Assert.Equal(new[] { "Doctor", "Homework", "Reading" }, series.Select(a => (string)a["Title"]).OrderBy(t => t));
            JToken homework = series.Single(a => (string)a["Title"] == "Homework");
            // The old series' end date plus one second is today at 17:00, so it ends at 16:59:59,
            // just before today's occurrence.
            Assert.Equal(DateTime.Today.AddHours(17), ((DateTime)homework["ActivitySchedule"]["EndDate"]).ToLocalTime().AddSeconds(1));
            JToken reading = series.Single(a => (string)a["Title"] == "Reading");
            // The new series starts today at 17:00 and keeps the daily repeat.
            Assert.Equal(DateTime.Today.AddHours(17), ((DateTime)reading["StartTime"]).ToLocalTime());
            Assert.Equal((int)DaltavioActivity.RepeatSettings.Daily, (int)reading["ActivitySchedule"]["RepeatSettings"]);
        }

        // S28: an editor swipes an item and taps Delete; a one-off goes at once, a repeating one
        // asks: only today leaves its series, from today on removes it.
        [Fact]
        public void DeleteActivity_OneOff_AndOneOrAllOfARepeatingOne()
        {
            // Editor rights, so the swipe offers delete.
            Host.OnMain(() => AdminManager.Instance().SetAdminUser(true));
            Put("Dentist", DateTime.Today.AddHours(8), DateTime.Today.AddHours(9));
            Put("Walk", DateTime.Today.AddDays(-1).AddHours(10), DateTime.Today.AddDays(-1).AddHours(11), DaltavioActivity.RepeatSettings.Daily);
            Put("Piano", DateTime.Today.AddDays(-1).AddHours(15), DateTime.Today.AddDays(-1).AddHours(16), DaltavioActivity.RepeatSettings.Daily);
            ShowMyDay("Dentist", "Walk", "Piano");

            // A one-off is deleted with no sheet; two series remain on the server.
            Host.Tap(SwipeTo(Item("Dentist"), "delete"));
            Host.WaitFor(() => Series().Count == 2);
            Host.WaitFor(() => Titles(menu.ScheduleView).SequenceEqual(new[] { "Walk", "Piano" }));

            Host.Tap(SwipeTo(Item("Walk"), "delete"));
            // Only today's Walk is deleted: its series stays on the server and gains one skip.
            Sheet().SetResult(AppResource.Phone_DeleteRepeating_Option_One);
            Host.WaitFor(() => Titles(menu.ScheduleView).SequenceEqual(new[] { "Piano" }));
            // Walk's Skips holds exactly one value, 1.
            Assert.Equal(new[] { 1L }, Series().Single(a => (string)a["Title"] == "Walk")["Skips"].Select(k => (long)k));

            Host.Tap(SwipeTo(Item("Piano"), "delete"));
            Sheet().SetResult(AppResource.Phone_DeleteRepeating_Option_Two);
            // Piano's series leaves the server, so only Walk's remains.
            Host.WaitFor(() => Series().Count == 1);
            Host.WaitFor(() => Titles(menu.ScheduleView).Length == 0);
        }

        /// <summary>
        /// Builds a default activity for the current profile and adds it through the backend,
        /// failing the test if that fails. The phone only sees it after a sync, and callers use the
        /// returned object's ids and icon.
        /// </summary>
        private DaltavioActivity Put(string title, DateTime start, DateTime end, DaltavioActivity.RepeatSettings repeat = DaltavioActivity.RepeatSettings.NoRepeat, bool early = false)
        {
            DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity(Phone.Instance.ProfileManager.GetCurrentProfileId());
            activity.Title = title;
            activity.StartTime = start;
            activity.EndTime = end;
            // A fresh default schedule carries the repeat setting; NoRepeat makes a one-off.
            activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
            activity.ActivitySchedule.RepeatSettings = repeat;
            activity.AllowEarlyStart = activity.AllowEarlyEnd = early;
            Assert.True(HttpAddActivity.AddActivity(activity).Result);
            return activity;
        }

        // A sync, then the "My day" tab with today's list.
        private void ShowMyDay(params string[] titles)
        {
            // Waits for the stored schedule to hold as many activities as titles before opening
            // the tab, so the list is built from synced data.
            TapTab("LabelSyncButton");
            Host.WaitFor(() => Phone.Instance.DaltavioSchedule.GetActivitiesForToday().Count == titles.Length);
            TapTab("LabelScheduleButton");
            // titles must be given in the order the list shows them.
            Host.WaitFor(() => Titles(menu.ScheduleView).SequenceEqual(titles));
        }

        /// <summary>
        /// Single fails the test if no visible row or more than one has the title.
        /// </summary>
        private ScheduleItem Item(string title)
        {
            ScheduleItem[] items = Items(menu.ScheduleView);
            return Host.OnMain(() => items.Single(i => i.FindByName<Label>("LabelActivityName").Text == title));
        }

        // The user swipes the item open, as the item's Android renderer passes the touches on,
        // and finds the sidecar's "edit" or "delete" button.
        private static View SwipeTo(ScheduleItem item, string button)
        {
            // A renderer is built for the item and given a touch-down so the sidecar with the edit
            // and delete buttons is shown.
            DaltavioScheduleItemScrollViewAndroid renderer = Host.OnMain(() =>
            {
                DaltavioScheduleItemScrollViewAndroid swiped = new DaltavioScheduleItemScrollViewAndroid(Android.App.Application.Context);
                swiped.SetElement(item);
                swiped.OnTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Down, 0, 0, 0));
                return swiped;
            });
            StackLayout row = Host.OnMain(() => item.FindByName<StackLayout>("ScheduleItemStackLayout"));
            // Waits until the sidecar has a width; scrolling before layout would scroll by 0.
            Host.WaitFor(() => Host.OnMain(() => row.Children.OfType<DaltavioFrameView>().Any(s => s.IsVisible && s.Width > 0)));
            Host.OnMain(() =>
            {
                ((IScrollViewController)item).SetScrolledPosition(row.Children.OfType<DaltavioFrameView>().Single().Width, 0);
                renderer.OnTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, 0, 0, 0));
            });
            // Waits until the scroll has reached the width of the row's second child, which holds
            // the buttons.
            Host.WaitFor(() => Host.OnMain(() => item.ScrollX >= row.Children[1].Width));
            // The button is the image whose file name contains "edit" or "delete".
            return Host.OnMain(() => ((IElementController)row.Children[1]).Descendants().OfType<Image>().Single(i => ((FileImageSource)i.Source).File == "ButtonIcons/button_" + button + "_activity.png"));
        }

        /// <summary>
        /// Taps edit, waits for the editor, sets the title and optionally the end time, and taps
        /// OK. The editor is returned so callers can wait for it to close after answering any
        /// sheet.
        /// </summary>
        private EditActivityView Rename(View editButton, string title, TimeSpan? end = null)
        {
            Host.Tap(editButton);
            EditActivityView editor = Editor();
            Host.OnMain(() => editor.FindByName<Entry>("ActivityTitleEntry").Text = title);
            if (end != null)
            {
                PickTime(editor, "End", end.Value);
            }
            Host.Tap(Host.OnMain(() => editor.FindByName<Label>("OkButtonLabel").Parent));
            return editor;
        }

        private void TapTab(string label)
        {
            // The tap goes to the label's parent view, not the label.
            Host.Tap(Host.OnMain(() => menu.FindByName<Label>(label).Parent));
        }

        // The early start/end overlay's buttons: 0 Cancel, 1 Confirm.
        private Button OverlayButton(int index)
        {
            // The buttons are in the second logical child of the parent of the overlay's label.
            return Host.OnMain(() => ((Grid)page.earlyStartEndActivityView.FindByName<Label>("LabelEarlyStartEndActivity").Parent.LogicalChildren[1]).Children.OfType<Button>().ElementAt(index));
        }

        // As the login page's "Can edit" choice stores it, then the admin's "+".
        private EditActivityView OpenEditor()
        {
            // Sets the admin flag; the sync that follows comes before the "+" image is expected to
            // be visible.
            Host.OnMain(() => AdminManager.Instance().SetAdminUser(true));
            TapTab("LabelSyncButton");
            Image add = Host.OnMain(() => menu.FindByName<RelativeLayout>("MenuRelativeLayout").Children.OfType<Image>().Single());
            Assert.True(Host.OnMain(() => add.IsVisible));
            Host.Tap(add);
            return Editor();
        }

        private EditActivityView Editor()
        {
            // The editor is the only EditActivityView in MenuRelativeLayout and is used once it is
            // visible.
            EditActivityView editor = Host.OnMain(() => menu.FindByName<RelativeLayout>("MenuRelativeLayout").Children.OfType<EditActivityView>().Single());
            Host.WaitFor(() => Host.OnMain(() => editor.IsVisible));
            return editor;
        }

        // The user taps the time, and the platform's time dialog sets it and closes.
        private static void PickTime(EditActivityView editor, string which, TimeSpan time)
        {
            Host.Tap(Host.OnMain(() => editor.FindByName<Label>(which + "TimeLabel")));
            Host.OnMain(() =>
            {
                TimePicker picker = editor.FindByName<TimePicker>(which + "TimePicker");
                // The tap on the label is expected to focus the picker, which stands for the
                // dialog being open.
                Assert.True(picker.IsFocused);
                picker.Time = time;
                // Unfocus closes the dialog after the time is set.
                picker.Unfocus();
            });
        }

        // The next action sheet; an admin's first visit may show the onboarding popup first, which
        // the user declines.
        private static ActionSheetArguments Sheet()
        {
            while (true)
            {
                // TryTake fails the test if no dialog arrives within Host.Timeout.
                Assert.True(Dialogs.Open.TryTake(out object dialog, Host.Timeout), "no dialog was shown");
                if (dialog is AlertArguments alert && alert.Title == AppResource.Phone_Onboarding_Popup_Header)
                {
                    // The onboarding alert is answered and the loop takes the next dialog.
                    alert.SetResult(true);
                    continue;
                }
                return Assert.IsType<ActionSheetArguments>(dialog);
            }
        }

        private string Banner()
        {
            // The BannerView sits next to the menu in the menu's parent grid.
            return ((Grid)menu.Parent).Children.OfType<BannerView>().Single().GetLabelBanner().Text;
        }

        private static JArray Series()
        {
            return Records("Series");
        }

        private static JArray Feedback()
        {
            return Records("Feedback");
        }

        private static JArray Records(string kind)
        {
            // Host.Records gives the stored records, and each call reads them again, so waits see
            // new ones.
            JObject records = Host.Records();
            // Only the current profile's records count, so records of other profiles do not change
            // the counts.
            return new JArray(records[kind].Where(f => (string)f["ProfileId"] == Phone.Instance.ProfileManager.GetCurrentProfileId()));
        }

        private static ScheduleItem[] Items(ScheduleView schedule)
        {
            // Hidden ScheduleItems stay in the stack, so only visible ones are listed.
            return Host.OnMain(() => schedule.FindByName<StackLayout>("ScheduleStackLayout").Children.OfType<ScheduleItem>().Where(i => i.IsVisible).ToArray());
        }

        private static bool Expanded(ScheduleItem item)
        {
            return Host.OnMain(() => item.FindByName<Label>("LabelActivitDescriptionFull").IsVisible);
        }

        // The user taps the item; whether it shows expanded right after the tap, before any
        // later refresh.
        private static bool TapExpands(ScheduleItem item)
        {
            // The FrameItem is found here and tapped below through its first tap recognizer.
            View frame = item.FindByName<View>("FrameItem");
            // Waits for any sync to finish so no refresh redraws the item during the tap.
            Host.WaitForSync();
            return Host.OnMain(() =>
            {
                ((TapGestureRecognizer)frame.GestureRecognizers[0]).SendTapped(frame);
                return item.FindByName<Label>("LabelActivitDescriptionFull").IsVisible;
            });
        }

        private static string[] Titles(ScheduleView schedule)
        {
            ScheduleItem[] items = Items(schedule);
            // The titles are read in list order, for checks that compare order.
            return Host.OnMain(() => items.Select(i => i.FindByName<Label>("LabelActivityName").Text).ToArray());
        }
    }
}
