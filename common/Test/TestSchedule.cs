/*
 * Builds DaltavioActivity fixtures for tests: a fixed three-activity schedule, a randomized
 * back-to-back schedule of any length, and that randomized schedule serialized through
 * JsonConverter.ScheduleToJson. Every activity comes from CreateTestActivity, which fills the
 * notification, star, progress bar and early start and end fields with fixed values and attaches
 * its own fixed test icon. Only the ids, titles, descriptions and times vary between activities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using common.Core;
using common.Tools;

namespace common.Test
{
    class TestSchedule
    {
        public static List<DaltavioActivity> CreateTestSchedule()
        {
            List<DaltavioActivity> schedule = new List<DaltavioActivity>();

            // The three slots follow on from one another at 5 to 20 seconds, 25 seconds to 2
            // minutes, and 2 to 3 minutes from now, with a gap only between the first two.
            schedule.Add(CreateTestActivity("oneaa", "Create IOS app all day looong we are gonna have a", "Use Xamarin Forms", DateTime.Now.AddSeconds(5), DateTime.Now.AddSeconds(20)));
            schedule.Add(CreateTestActivity("twoaa", "Make Coffee", "Remember to also drink it", DateTime.Now.AddSeconds(25), DateTime.Now.AddMinutes(2)));
            schedule.Add(CreateTestActivity("threeaa", "Launchbreak", "Eat all the tomatoes", DateTime.Now.AddMinutes(2), DateTime.Now.AddMinutes(3)));

            // Only the second activity forbids ending early; the other two keep the true value set
            // by CreateTestActivity.
            schedule[1].AllowEarlyEnd = false;

            return schedule;
        }

        /// <summary>
        /// Activities run back to back for 60 seconds each, with no gap between them: activity i
        /// covers i*60 to i*60+60 seconds from now, so three activities give 0–60, 60–120 and
        /// 120–180 seconds. firstOffset and secondOffset are both 0 here, so they leave these times
        /// unchanged.
        /// </summary>
        public static List<DaltavioActivity> CreateTestScheduleRandomized(int activityCount)
        {
            List<DaltavioActivity> schedule = new List<DaltavioActivity>();

            int firstOffset = 0;
            int secondOffset = 0;
            int activityLength = 60;

            int currentlyTotalOffset = 0;
            for (int i = 0; i < activityCount; i++)
            {
                currentlyTotalOffset += secondOffset;
                // The title starts with the 1-based index, and DateTime.Now is read separately for
                // the start and for the end.
                schedule.Add(CreateTestActivity(RandomString(10), (i + 1) + " " + RandomString(10), RandomString(20), DateTime.Now.AddSeconds(currentlyTotalOffset - firstOffset), DateTime.Now.AddSeconds(currentlyTotalOffset + activityLength - firstOffset)));
                currentlyTotalOffset += activityLength;
            }
            return schedule;
        }

        /// <summary>
        /// ActivityId wraps idExtension in a fixed prefix and a version suffix, while
        /// OriginalActivityId only prefixes it. Every other field gets the same fixed value for
        /// each activity, so tests differ only in their ids, texts and times.
        /// </summary>
        private static DaltavioActivity CreateTestActivity(string idExtension, string title, string description, DateTime startTime, DateTime endTime)
        {
            DaltavioActivity activity = new DaltavioActivity();
            activity.ActivityId = "ActivityId " + idExtension + " version 1";
            activity.OriginalActivityId = "OriginalActivityId" + idExtension;
            activity.ProfileId = "ProfileId";
            activity.Title = title;
            activity.Description = description;
            // The same id is set on the icon in CreateTestIcon, matching the pairing that
            // WebJsonToSchedule enforces by copying an activity's IconId onto its icon.
            activity.IconId = "56e5bcbe-59c5-4a5a-947f-a612797d8bfe";
            activity.StartTime = startTime;
            activity.EndTime = endTime;

            activity.NotifyBeforeEnd = 1;

            activity.EnableNotifyBeforeEnd = true;
            activity.EnableNotifyStart = true;
            activity.EnableNotifyHalfway = true;
            activity.EnableReminderBeforeStart = true;
            // AlarmCalculator.ReminderBeforeStart subtracts this value as seconds, so the reminder
            // falls one minute before the actual start.
            activity.ReminderBeforeStart = 60;
            activity.VibrationStrength = 5;
            


            activity.StarsAwarded = true;
            activity.Stars = 0;
            activity.StarsStartTime = 0;
            activity.StarsEndTime = 0;

            activity.UseProgressbarCountdown = true;
            activity.ProgressBarColor = 0;
            activity.ProgressBarColorHex = "0";

            activity.AllowEarlyStart = true;
            activity.AllowEarlyEnd = true;

            // Each activity gets a fresh icon instance, so changing one activity's icon leaves the
            // others untouched.
            activity.Icon = CreateTestIcon();

            return activity;
        }

        private static DaltavioIcon CreateTestIcon() {
            DaltavioIcon icon = new DaltavioIcon();
            icon.Name = "iconName";
            icon.Url = null;
            icon.Profile = "iconProfile";
            icon.ProfileId = "iconProfileId";
            icon.Tags = "iconTags";
            icon.Public = true;
            icon.Extension = "icon.Extension";
            icon.Deleted = false;
            icon.IconId = "56e5bcbe-59c5-4a5a-947f-a612797d8bfe";
            return icon;
        }

        // Test method to return a JSON string with activities
        public static string CreateTestScheduleAsJson(int activityCount)
        {
            // The text can be read back with JsonConverter.JsonToSchedule, which uses the same
            // Newtonsoft serializer.
            List<DaltavioActivity> schedule = TestSchedule.CreateTestScheduleRandomized(activityCount);
            return JsonConverter.ScheduleToJson(schedule);
        }

        /// <summary>
        /// This Random is separate from the one in TestQuestions; it backs the public RandomString
        /// below.
        /// </summary>
        private static Random random = new Random();

        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
