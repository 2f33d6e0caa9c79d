/*
 * Checks the rules in common that the app's jobs depend on: current and next activity, early start
 * and end feedback, today's list and repeating series, alarm times and the merged, sorted
 * notification list, due questions, spoken time left, and reading the server's JSON. Each test
 * loads the shared Phone device through SetSchedule or SetQuestions and then reads the results
 * back from the schedule, question or notification classes. Times are built from DateTime.Now or
 * Today, so the expected values move with the clock while their spacing stays fixed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.Core;
using common.Tools;
using galsarex.android;
using galsarex.translation;
using Xunit;

namespace galsarex.Tests
{
    // The core rules the jobs rest on, through common's own classes on the app's device, set up
    // as the Android head's OS entry points set it up, with the app stopped.
    [Collection("app")]
    public class CoreRulesTests
    {
        /// <summary>
        /// One device per process, shared with the other app tests; each test replaces the schedule
        /// or questions it relies on instead of expecting an empty device.
        /// </summary>
        private static readonly Phone Device = Phone.Instance;

        public CoreRulesTests()
        {
            // The app has to be stopped so that no page, alarm or sync reacts to the schedules
            // these tests set.
            Host.Stop();
            Host.OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
        }

        /// <summary>
        /// Every activity here uses the profile id "profile", the same id passed to the
        /// FeedbackItems below.
        /// </summary>
        private static DaltavioActivity Activity(string title, DateTime start, DateTime end)
        {
            DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity("profile");
            activity.Title = title;
            activity.StartTime = start;
            activity.EndTime = end;
            activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
            return activity;
        }

        [Fact]
        public void Schedule_GivesCurrentAndNextActivity_AndAnEarlyStartMakesTheNextCurrent()
        {
            // Now is read once so every time in the test shares one base; this is what makes the
            // early start time equal now exactly at the end.
            DateTime now = DateTime.Now;
            DaltavioActivity past = Activity("past", now.AddMinutes(-40), now.AddMinutes(-20));
            DaltavioActivity current = Activity("current", now.AddMinutes(-10), now.AddMinutes(10));
            DaltavioActivity next = Activity("next", now.AddMinutes(20), now.AddMinutes(40));
            // Past ended 20 minutes ago, current runs from now-10 to now+10 minutes, and next
            // starts in 20 minutes.
            Device.DaltavioSchedule.SetSchedule(new List<DaltavioActivity> { past, current, next });

            Assert.Same(current, Device.DaltavioSchedule.GetCurrentActivity());
            Assert.Same(next, Device.DaltavioSchedule.GetNextActivity());
            // Asked for up to 5, only the two activities that have not ended come back, in start
            // order; the past one is left out.
            Assert.Equal(new[] { current, next }, Device.DaltavioSchedule.GetFollowingActivities(5));

            // The early-end feedback for current and the early-start feedback for next, both at
            // now, together move next into the current slot.
            Device.FeedbackManager.Add(new FeedbackItem(now, FeedbackItem.FeedbackType.ActivityEarlyEnd, current.ActivityId, true, "profile"));
            Device.FeedbackManager.Add(new FeedbackItem(now, FeedbackItem.FeedbackType.ActivityEarlyStart, next.ActivityId, true, "profile"));
            Assert.Same(next, Device.DaltavioSchedule.GetCurrentActivity());
            // With past over and next now current, no activity is left to be next.
            Assert.Null(Device.DaltavioSchedule.GetNextActivity());
            // An early start replaces the planned start with the feedback's time, here now rather
            // than now+20 minutes.
            Assert.Equal(now, next.GetActualStartTime(Device));

            // Cleared feedback no longer counts.
            Device.FeedbackManager.ClearFeedbackItems();
            Assert.Same(current, Device.DaltavioSchedule.GetCurrentActivity());
            // Without feedback the actual start falls back to the planned StartTime.
            Assert.Equal(next.StartTime, next.GetActualStartTime(Device));
        }

        [Fact]
        public void Schedule_TodaysListAndRepeatingActivities()
        {
            DaltavioActivity today = Activity("today", DateTime.Today.AddHours(9), DateTime.Today.AddHours(10));
            DaltavioActivity repeat = Activity("repeat", DateTime.Today.AddHours(12), DateTime.Today.AddHours(13));
            repeat.ActivitySchedule.RepeatSettings = DaltavioActivity.RepeatSettings.Daily;
            // Tomorrow's occurrence is made by hand: it shares the series' OriginalActivityId and
            // the same schedule object, so a change to either shows in both.
            DaltavioActivity tomorrow = Activity("repeat", DateTime.Today.AddDays(1).AddHours(12), DateTime.Today.AddDays(1).AddHours(13));
            tomorrow.OriginalActivityId = repeat.OriginalActivityId;
            tomorrow.ActivitySchedule = repeat.ActivitySchedule;
            Device.DaltavioSchedule.SetSchedule(new List<DaltavioActivity> { today, repeat, tomorrow });

            // Today's list holds the 09:00 and 12:00 activities in start order and leaves out
            // tomorrow's occurrence.
            Assert.Equal(new[] { today, repeat }, Device.DaltavioSchedule.GetActivitiesForToday());
            // Repeating comes from the schedule, so tomorrow's occurrence counts as repeating
            // through the daily schedule it shares, while today's activity has the default one and
            // does not.
            Assert.True(tomorrow.IsRepeating());
            Assert.False(today.IsRepeating());

            // With false only this occurrence goes; tomorrow's occurrence of the same series stays
            // in the list.
            Device.DaltavioSchedule.DeleteActivity(repeat, false);
            Assert.Equal(new[] { today, tomorrow }, Device.DaltavioSchedule.GetAllActivities());
            Device.DaltavioSchedule.DeleteActivity(tomorrow, true);
            // Only today's activity is left in the stored schedule, so the deletions reach the
            // Repository as well as the in-memory list.
            Assert.Equal(today.ActivityId, Device.Repository.LoadSchedule().Single().ActivityId);
        }

        [Fact]
        public void AlarmTimes_AndSortedNotifications_MergeADoneWithTheFollowingStart()
        {
            // One hour ahead, so every alarm, including the reminder five minutes early, still
            // lies in the future.
            DateTime start = DateTime.Now.AddHours(1);
            DaltavioActivity first = Activity("first", start, start.AddMinutes(30));
            // Second starts exactly when first ends, which sets up the merge of first's done and
            // second's start.
            DaltavioActivity second = Activity("second", start.AddMinutes(30), start.AddMinutes(60));
            foreach (DaltavioActivity a in new[] { first, second })
            {
                a.EnableReminderBeforeStart = a.EnableNotifyStart = a.EnableNotifyHalfway = a.EnableNotifyBeforeEnd = true;
                // The reminder lead is in seconds: 300 s is the 5 minutes checked below.
                a.ReminderBeforeStart = 300;
            }
            Device.DaltavioSchedule.SetSchedule(new List<DaltavioActivity> { first, second });
            Device.DaltavioQuestionManager.SetQuestions(new List<DaltavioQuestion>
            {
                new DaltavioQuestion { QuestionId = "q", Title = "How was it?", StartTime = start.AddMinutes(10) }
            });

            // Halfway is the midpoint: start plus 15 minutes for a 30-minute activity.
            Assert.Equal(start.AddMinutes(15), AlarmCalculator.NotifyHalfway(first, Device));
            Assert.Equal(start.AddMinutes(-5), AlarmCalculator.ReminderBeforeStart(first, Device));
            // Done fires 5 seconds before the end, here start+30 minutes minus 5 seconds.
            Assert.Equal(start.AddMinutes(30).AddSeconds(-5), AlarmCalculator.NotifyTaskDone(first, Device));

            List<NotificationObject> notifications = NotificationManager.GetSortedNotifications(Device, 20, 20);
            // Traced with start as 0: first's reminder at -5 min, first's start at 0, the question
            // at +10, first's halfway at +15, second's reminder at +25, then first's done (+30 min
            // - 5 s) and second's start (+30) merged into one ActivityChange, second's halfway at
            // +45 and second's done at +60 min - 5 s: eight entries.
            Assert.Equal(new[] { "ActivityReminder", "ActivityStart", "QuestionStart", "ActivityHalfway", "ActivityReminder", "ActivityChange", "ActivityHalfway", "ActivityDone" },
                         notifications.Select(n => n.type));
            // Index 5 is the merged entry; it reads as second's start, with second's title as body
            // and second's start as fire time.
            NotificationObject change = notifications[5];
            Assert.Equal(AppResource.AppleWatch_NowBegins, change.NotificationTitle);
            Assert.Equal("second", change.NotificationBody);
            Assert.Equal(second.StartTime, change.FireTime);
            // The whole list comes back in ascending fire-time order.
            Assert.Equal(notifications.OrderBy(n => n.FireTime).Select(n => n.FireTime), notifications.Select(n => n.FireTime));
        }

        [Fact]
        public void Questions_TheLastStartedUnansweredQuestionIsDue()
        {
            // Questions started 10 and 1 minutes ago and one starting in 5 minutes.
            DaltavioQuestion earlier = new DaltavioQuestion { QuestionId = "a", StartTime = DateTime.Now.AddMinutes(-10) };
            DaltavioQuestion last = new DaltavioQuestion { QuestionId = "b", StartTime = DateTime.Now.AddMinutes(-1) };
            DaltavioQuestion future = new DaltavioQuestion { QuestionId = "c", StartTime = DateTime.Now.AddMinutes(5) };
            Device.DaltavioQuestionManager.SetQuestions(new List<DaltavioQuestion> { earlier, last, future });

            // Of the started, unanswered questions the latest one is due, not the earliest.
            Assert.Same(last, Device.DaltavioQuestionManager.GetLastMissedQuestion());
            Assert.Same(future, Device.DaltavioQuestionManager.GetNextQuestion());
            last.Answered = true;
            // Once the latest is answered nothing is due: the earlier unanswered question is not
            // offered in its place.
            Assert.Null(Device.DaltavioQuestionManager.GetLastMissedQuestion());
        }

        [Fact]
        public void TimeFormatter_SpeaksTimeLeft_RoundingHiddenSecondsUp()
        {
            // Some ticks pass between Now and the call, so about 65 min 29.9 s remain; the
            // leftover seconds round up to 66 minutes, spoken as "1 hour 6 minutes". The last two
            // words are empty.
            string left = TimeFormatter.FormatTimeSpan(DateTime.Now.AddMinutes(65).AddSeconds(30), "hour", "hours", "minute", "minutes", "", "");
            Assert.Equal("1 hour 6 minutes", left);
            // About 120 min 29.9 s rounds up to 121 minutes, "2 hours 1 minute", with the singular
            // word for a count of one.
            Assert.Equal("2 hours 1 minute", TimeFormatter.FormatTimeSpan(DateTime.Now.AddMinutes(120).AddSeconds(30), "hour", "hours", "minute", "minutes", "", ""));
        }

        [Fact]
        public void JsonConverter_ReadsTheServersScheduleAndQuestions()
        {
            string schedule = @"[{""ActivityId"":""a1"",""OriginalActivityId"":""o1"",""ProfileId"":""p"",""Title"":""Breakfast"",""Description"":"""",
                ""IconId"":""i1"",""StartTime"":""2024-05-01T07:00:00Z"",""EndTime"":""2024-05-01T07:30:00.500Z"",""ProgressBarColorHex"":null,
                ""EnableNotifyStart"":true,""ReminderBeforeStart"":300,""AllowEarlyEnd"":null,
                ""Icon"":{""IconId"":""other"",""Name"":""Bowl"",""Url"":null,""Profile"":null,""ProfileId"":null,""Tags"":null,""Extension"":"".png"",""Public"":true},
                ""ActivitySchedule"":{""ActivityScheduleId"":""s1"",""RepeatSettings"":1,""EnableEndDate"":false}}]";
            DaltavioActivity activity = JsonConverter.WebJsonToSchedule(schedule).Single();
            // A time ending in Z is read as UTC and converted to local time.
            Assert.Equal(new DateTime(2024, 5, 1, 7, 0, 0, DateTimeKind.Utc).ToLocalTime(), activity.StartTime);
            // The milliseconds of the end time are kept.
            Assert.Equal(new DateTime(2024, 5, 1, 7, 30, 0, 500, DateTimeKind.Utc).ToLocalTime(), activity.EndTime);
            // The activity's own IconId wins over the IconId inside the nested Icon object.
            Assert.Equal("i1", activity.Icon.IconId);
            Assert.True(activity.Icon.Public);
            Assert.True(activity.EnableNotifyStart);
            // A null AllowEarlyEnd reads as false.
            Assert.False(activity.AllowEarlyEnd);
            Assert.Equal(300, activity.ReminderBeforeStart);
            // RepeatSettings 1 in the nested schedule makes the activity repeating.
            Assert.True(activity.IsRepeating());
            // With EnableEndDate false the series has no end: its EndDate is DateTime.MaxValue.
            Assert.Equal(DateTime.MaxValue, activity.ActivitySchedule.EndDate);

            // A start on the whole minute stays; one ending in :59 is moved to the whole minute.
            string questions = @"[{""QuestionId"":""q1"",""ProfileId"":""p"",""Title"":""Ready?"",""StartTime"":""2024-05-01T08:00:00Z"",""EndTime"":""2024-05-01T09:00:00Z""},
                {""QuestionId"":""q2"",""ProfileId"":""p"",""Title"":""Ready?"",""StartTime"":""2024-05-01T07:59:59Z"",""EndTime"":""2024-05-01T09:00:00Z""}]";
            List<DaltavioQuestion> read = JsonConverter.WebJsonToQuestions(questions);
            // Both starts read as the same whole minute: the one ending in 59 seconds is moved up
            // one second, so Distinct leaves a single value.
            Assert.Equal(new[] { new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc).ToLocalTime() }, read.Select(q => q.StartTime).Distinct());
            // End times are converted from UTC to local time just like start times.
            Assert.Equal(new DateTime(2024, 5, 1, 9, 0, 0, DateTimeKind.Utc).ToLocalTime(), read[0].EndTime);
        }
    }
}
