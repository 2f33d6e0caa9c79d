/*
 * Models one scheduled activity and answers timing questions about it. Start, end, expiry, current
 * and future checks go through the device's FeedbackManager, so they reflect corrected start and
 * end times rather than the raw StartTime and EndTime fields. IsPresentDay and IsRepeating use
 * only the activity's own fields. The progress bar colour checks classify the icon from
 * ProgressBarColor alone. The static factories create a new activity and a non-repeating schedule,
 * each with a freshly generated id.
 */
using System;
using common.Tools;

namespace common.Core
{
    internal class DaltavioActivity
    {
        /// <summary>
        /// In the code here, only NoRepeat is told apart from the other values, by IsRepeating; the
        /// remaining values are stored but not interpreted.
        /// </summary>
        public enum RepeatSettings
        {
            NoRepeat = 0,
            Daily = 1,
            Weekdays = 2,
            Weekly = 3,
            EverySecondWeek = 4
        }

        /// <summary>
        /// EnableEndDate and EndDate are kept separately; DefaultActivitySchedule leaves the flag
        /// false and sets EndDate to DateTime.MaxValue.
        /// </summary>
        public class DaltavioActivitySchedule
        {
            public string ActivityScheduleId { get; set; }
            public RepeatSettings RepeatSettings { get; set; }
            public DateTime? EndDate { get; set; }
            public Boolean EnableEndDate { get; set; }
        }

        public string ActivityId { get; set; }
        /// <summary>
        /// For a new activity this equals ActivityId, so the activity forms its own group;
        /// DaltavioSchedule.DeleteActivity removes all repeats by matching this value.
        /// </summary>
        public string OriginalActivityId { get; set; }
        public string ProfileId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public string IconId { get; set; }
        public DaltavioIcon Icon { get; set; }

        public DaltavioActivitySchedule ActivitySchedule { get; set; }

        /// <summary>
        /// These are the scheduled times; GetActualStartTime and GetActualEndTime may differ from
        /// them when the feedback manager records an early start or end.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public int NotifyBeforeEnd { get; set; }
        public Boolean EnableNotifyBeforeEnd { get; set; }
        public Boolean EnableNotifyStart { get; set; }
        public Boolean EnableNotifyHalfway { get; set; }

        public Boolean EnableReminderBeforeStart { get; set; }
        public int ReminderBeforeStart { get; set; }

        public int VibrationStrength { get; set; }
        public int[] VibrationTimes { get; set; }

        // For reward system
        public Boolean StarsAwarded { get; set; }
        public int Stars { get; set; }
        public int StarsStartTime { get; set; }
        public int StarsEndTime { get; set; }

        // Use Daltavio progressbar countdown
        public bool UseProgressbarCountdown { get; set; }

        // This is the color of the progress bar - in SRGB
        public int ProgressBarColor { get; set; }

        // In HTML-format eg. DF0B36
        public string ProgressBarColorHex { get; set; }
        public Boolean AllowEarlyStart { get; set; }
        public Boolean AllowEarlyEnd { get; set; }

        /// <summary>
        /// Gives the start time for an activity, with actual corrections for early starts.
        /// </summary>
        /// <param name="device">The current device</param>
        /// <returns>The time the activity started, or should be perceived to have started</returns>
        public DateTime GetActualStartTime(CurrentDevice device)
        {
            // The result comes entirely from the device's feedback manager, so it can change
            // between calls for the same activity.
            return device.FeedbackManager.GetActivityStartTime(this);
        }

        public DateTime GetActualEndTime(CurrentDevice device)
        {
            return device.FeedbackManager.GetActivityEndTime(this);
        }

        public Boolean IsExpired(CurrentDevice device)
        {
            // The comparison is strict, so at the exact end instant the activity is not yet
            // expired and IsCurrent still returns true.
            return GetActualEndTime(device) < DateTime.Now;
        }


        public Boolean IsCurrent(CurrentDevice device)
        {
            // Both ends are inclusive. DateTime.Now is read twice and each actual time is fetched
            // separately, so a call made right at a boundary can see slightly different clocks.
            return (GetActualStartTime(device) <= DateTime.Now && DateTime.Now <= GetActualEndTime(device));
        }


        public Boolean IsFuture(CurrentDevice device)
        {
            return DateTime.Now < GetActualStartTime(device);
        }


        public Boolean IsRepeating()
        {
            // An activity with no schedule object is treated as non-repeating, which is the state
            // DefaultDaltavioActivity leaves it in.
            if (ActivitySchedule == null)
            {
                return false;
            }

            return ActivitySchedule.RepeatSettings != RepeatSettings.NoRepeat;
        }

        public Boolean IsPresentDay()
        {
            // All bounds are exclusive and lie 24 hours either side of now, not calendar days. At
            // Tue 12:00 the window is Mon 12:00 to Wed 12:00: a start at Tue 20:00 matches the
            // first clause, an end at Mon 18:00 matches the second, and an activity running Sun to
            // Thu matches the third.
            if (StartTime > DateTime.Now.AddDays(-1) && StartTime < DateTime.Now.AddDays(1) ||
                EndTime > DateTime.Now.AddDays(-1) && EndTime < DateTime.Now.AddDays(1) ||
                StartTime < DateTime.Now.AddDays(-1) && EndTime > DateTime.Now.AddDays(1))
            {
                return true;
            }

            return false;
        }


        // This method can be safely called if there is no icon at all (distinct from a transparent icon).
        public Boolean HasIconEmoji()
        {
            // Returns true unless ProgressBarColor is 0 or 8,839,348. The value 1 also passes, so
            // a transparent icon counts here too.
            return ProgressBarColor != 0 && ProgressBarColor != 8_839_348; // Color is not 0 (black) or default color
        }

        public Boolean HasTransparentIcon()
        {
            return ProgressBarColor == 1; // The only way to code an icon with no color - typically used for emojis
        }

        public Boolean HasColoredIconEmoji()
        {
            // Example: ProgressBarColor 1 gives HasIconEmoji true and HasTransparentIcon true, so
            // this returns false; a colour such as 5 returns true.
            return HasIconEmoji() && !HasTransparentIcon();
        }



        public static DaltavioActivitySchedule DefaultActivitySchedule()
        {
            DaltavioActivitySchedule schedule = new DaltavioActivitySchedule();
            // Every call generates a new schedule id, so two default schedules never share one.
            schedule.ActivityScheduleId = UniqueID.GenerateUniqueID();
            schedule.EnableEndDate = false;
            schedule.EndDate = DateTime.MaxValue;
            schedule.RepeatSettings = RepeatSettings.NoRepeat;
            return schedule;
        }


        // New DaltavioActivity construction should be mandated to use this method.
        public static DaltavioActivity DefaultDaltavioActivity(String profileId)
        {
            DaltavioActivity activity = new DaltavioActivity();

            activity.ActivityId = UniqueID.GenerateUniqueID();
            // Copying the new id into OriginalActivityId makes this activity the root of its own
            // repeat group.
            activity.OriginalActivityId = activity.ActivityId;
            activity.Description = "";
            activity.ProfileId = profileId;
            // The same fixed icon id is written to both IconId and Icon.IconId so the two stay in
            // step. Title, StartTime, EndTime and ActivitySchedule are left at their defaults.
            activity.IconId = "93f7c4dd-c2ab-4977-9dbd-e74d45df8c17";

            activity.Icon = new DaltavioIcon();
            activity.Icon.Extension = ".png";
            activity.Icon.IconId = activity.IconId;
            // The URL is the result of CustomHttpClient.ApiHost followed by a fixed path for the
            // default icon.
            activity.Icon.Url = common.WebSync.CustomHttpClient.ApiHost("https://iconstorage.example:443") + "/icons/93f7c4dd-c2ab-4977-9dbd-e74d45df8c17.svg?sv=2014-02-14&sr=b&sig=SIGNATURE_PLACEHOLDER&st=2018-11-08T13%3A10%3A37Z&se=2018-11-09T01%3A15%3A37Z&sp=r";
            return activity;                                
        }


        public void Print() {
            Console.WriteLine("Printing DaltavioActivity - Title: '" + Title +  "' StartTime: '" + StartTime + "' - EndTime: "
                + EndTime + "' - ActivityID: '" + ActivityId + "' - IconID " + IconId + "'");
        }
    }
}
