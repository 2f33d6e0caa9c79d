using System;
using System.Globalization;

namespace common.Tools
{
    /// <summary>
    /// Static helpers that turn clock times and countdowns into display text for scheduled
    /// activities. Times are read in local time from DateTime.Now.
    /// </summary>
    class TimeFormatter
    {
        public static DateTime StringToDateTime(string stringDateTime)
        {
            TimeZoneInfo Timezone = TimeZoneInfo.Local;

            // Reads the last character before any parsing, so an empty string throws
            // IndexOutOfRangeException here.
            char c = stringDateTime[stringDateTime.Length - 1];
            // This parse runs for every input and throws FormatException on text it cannot read,
            // even when the 'Z' branch would have handled it.
            DateTime output = Convert.ToDateTime(stringDateTime);

            if(c == 'Z')
            {
                // Text ending in 'Z' is parsed again against the exact UTC pattern and then
                // converted to local time. If the exact pattern does not match, the general
                // parse above is kept.
                if (DateTime.TryParseExact(stringDateTime, "yyyy-MM-dd'T'HH:mm:ss'Z'", null, DateTimeStyles.None, out DateTime utc))
                {
                    output = TimeZoneInfo.ConvertTimeFromUtc(utc, Timezone);
                }
            }

            return output;
        }

        public static string DateTimeToString(DateTime dateTime)
        {
            return dateTime.ToString();
        }

        public static string FormatTimeSpan(DateTime dateTime, string hourString, string hoursString, string minuteString, string minutesString, string secondString, string secondsString)
        {
            // The countdown runs from now to dateTime. A past dateTime gives negative components,
            // which none of the branches below print.
            TimeSpan timeSpan = dateTime - DateTime.Now;
            // An empty secondsString switches seconds off entirely, and any leftover seconds are
            // then rounded up into the minutes.
            bool show_seconds = !secondsString.Equals(""); // If the user want to show seconds, the field will not be empty. So if the field is not empty, the user want to show seconds
            int hours = timeSpan.Days * 24 + timeSpan.Hours;
            int minutes = timeSpan.Minutes;
            int seconds = timeSpan.Seconds;

            if(!show_seconds && seconds > 0) // If user doesn't want to show seconds but there is seconds, the minutes must be one more than what TimeSpan has calculated
            {
                // Rounds up, so 4 min 10 s shows as "5 minutes" while seconds are hidden. At 59
                // min 30 s the minutes reach 60 and carry into the hour.
                minutes++;
                if(minutes == 60)
                {
                    minutes = 0;
                    hours++;
                }
            }

            // Create the overall string
            string overall_string = "";

            // Add the hours
            string spacing = ""; // Starts as "" but will be changed to " " after an addition is made to the string
            if(hours == 1)
            {
                overall_string = overall_string + hours + " " + hourString;
                spacing = " ";
            }
            else if (hours > 1)
            {
                overall_string = overall_string + hours + " " + hoursString;
                spacing = " ";
            }

            // Add the minutes
            if (minutes == 1)
            {
                overall_string = overall_string + spacing + minutes + " " + minuteString;
                spacing = " ";
            }
            else if(minutes != 60 && minutes != 0) // Last option is if its below zero
            {
                overall_string = overall_string + spacing + minutes + " " + minutesString;
                spacing = " ";
            }

            // Add the seconds
            if (show_seconds)
            {
                if (seconds == 1)
                {
                    overall_string = overall_string + spacing + seconds + " " + secondString;
                }
                else if(seconds > 1)
                {
                    overall_string = overall_string + spacing + seconds + " " + secondsString;
                }
            }

            return overall_string;
        }

        public static string TimeSpanToString(TimeSpan timeSpan, string hourString, string hoursString, string minuteString, string minutesString)
        {
            // Any span of one second or less, including negative ones, is shifted forward a day.
            // For example, -2 h becomes 22 h.
            if(timeSpan.TotalSeconds <= 1) // Unsure why
            {
                timeSpan = timeSpan.Add(TimeSpan.FromDays(1));
            }

            // Create the overall string
            string overall_string = "";

            // Add the hours
            if(timeSpan.Hours == 1)
            {
                overall_string = overall_string + timeSpan.Hours + " " + hourString;
            }
            else if(timeSpan.Hours > 1)
            {
                overall_string = overall_string + timeSpan.Hours + " " + hoursString;
            }

            // We are only inserting a space if we have added something AND there are more to add
            if (overall_string != "" && timeSpan.Minutes > 0)
            {
                overall_string = overall_string + " ";
            }

            // Add the minutes
            if (timeSpan.Minutes == 1)
            {
                overall_string = overall_string + timeSpan.Minutes + " " + minuteString;
            }
            else if (timeSpan.Minutes > 1)
            {
                overall_string = overall_string + timeSpan.Minutes + " " + minutesString;
            }

            return overall_string;
        }

        /// <summary>
        /// Unlike FormatTimeSpan, the unit strings are appended with no space before them, so
        /// callers must supply any separator themselves.
        /// </summary>
        public static string FormatTimeSpanHideSeconds(DateTime dateTime, string hourString, string hoursString, string minuteString, string minutesString, string secondString, string secondsString)
        {
            TimeSpan timeSpan = dateTime - DateTime.Now;
            long totalSeconds = (long)Math.Floor(timeSpan.TotalSeconds);
            int seconds = timeSpan.Seconds;
            int minutes = timeSpan.Minutes;
            // Hours come from TotalMinutes, plus 1 when leftover seconds round the minutes up,
            // floored. With 59 min 30 s left that gives 1 hour, and the 60 minutes reached below
            // are then suppressed; with 59 min 0 s left it gives none.
            int hours = (int)Math.Floor((timeSpan.TotalMinutes + (seconds > 0 ? 1 : 0)) / 60);
            // Under one minute only seconds are shown. From one minute up, seconds are hidden and
            // any leftover second rounds the minutes up.
            bool hide_seconds = timeSpan.TotalMinutes < 1; // If below one minute, use seconds to display

            // Create the overall string
            string overall_string = "";
            string spacing = "";

            // Add the hours
            if (hours == 1)
            {
                overall_string = overall_string + hours + hourString;
                spacing = " ";
            }
            else if (hours > 1)
            {
                overall_string = overall_string + hours + hoursString;
                spacing = " ";
            }

            // Add the minutes
            if (!hide_seconds && seconds > 0) // To compensate for not being able to show seconds
            {
                // No carry into the hours here. A result of 60 is left for the hour computed
                // above, which already counted it.
                minutes = minutes + 1;
            }
            if (minutes == 1)
            {
                overall_string = overall_string + spacing + minutes + minuteString;
                spacing = " ";
            }
            else if(minutes != 60 && minutes != 0) // Last option is if its below zero and this doesnt make sense
            {
                overall_string = overall_string + spacing + minutes + minutesString;
                spacing = " ";
            }


            // Add the seconds
            if (hide_seconds)
            {
                if (seconds == 1)
                {
                    overall_string = overall_string + spacing + seconds + secondString;
                }
                else if (seconds != 60)
                {
                    overall_string = overall_string + spacing + seconds + secondsString;
                }
            }

            return overall_string;
        }

        /// <summary>
        /// Formats the actual start and end as "HH:mm - HH:mm", e.g. "08:05 - 09:30". The date is
        /// dropped, so a span crossing midnight reads like "23:00 - 01:00".
        /// </summary>
        public static string ActivityDurationToString(common.Core.DaltavioActivity activity, common.CurrentDevice device)
        {
            string returnstring = "";
            DateTime start = activity.GetActualStartTime(device);
            DateTime end = activity.GetActualEndTime(device);


            int startHour = start.Hour;
            if(startHour < 10)
            {
                returnstring = returnstring + "0" + startHour;
            }
            else
            {
                returnstring = returnstring + startHour;
            }

            returnstring = returnstring + ":";

            int startMinute = start.Minute;
            if (startMinute < 10)
            {
                returnstring = returnstring + "0" + startMinute;
            }
            else
            {
                returnstring = returnstring + startMinute;
            }


            returnstring = returnstring + " - ";

            int endHour = end.Hour;
            if (endHour < 10)
            {
                returnstring = returnstring + "0" + endHour;
            }
            else
            {
                returnstring = returnstring + endHour;
            }

            returnstring = returnstring + ":";

            int endMinute = end.Minute;
            if (endMinute < 10)
            {
                returnstring = returnstring + "0" + endMinute;
            }
            else
            {
                returnstring = returnstring + endMinute;
            }

            return returnstring;
        }

        /// <summary>
        /// Actual start as "HH:mm".
        /// </summary>
        public static string ActivityBeginToString(common.Core.DaltavioActivity activity, common.CurrentDevice device)
        {
            string returnstring = "";
            DateTime start = activity.GetActualStartTime(device);

            int startHour = start.Hour;
            if (startHour < 10)
            {
                returnstring = returnstring + "0" + startHour;
            }
            else
            {
                returnstring = returnstring + startHour;
            }

            returnstring = returnstring + ":";

            int startMinute = start.Minute;
            if (startMinute < 10)
            {
                returnstring = returnstring + "0" + startMinute;
            }
            else
            {
                returnstring = returnstring + startMinute;
            }

            return returnstring;
        }

        /// <summary>
        /// Actual end as "HH:mm".
        /// </summary>
        public static string ActivitiyEndToString(common.Core.DaltavioActivity activity, common.CurrentDevice device)
        {
            string returnstring = "";
            DateTime end = activity.GetActualEndTime(device);

            int endHour = end.Hour;
            if (endHour < 10)
            {
                returnstring = returnstring + "0" + endHour;
            }
            else
            {
                returnstring = returnstring + endHour;
            }

            returnstring = returnstring + ":";

            int endMinute = end.Minute;
            if (endMinute < 10)
            {
                returnstring = returnstring + "0" + endMinute;
            }
            else
            {
                returnstring = returnstring + endMinute;
            }

            return returnstring;
        }

        /// <summary>
        /// Gives the elapsed fraction of the activity: below 0 before start, above 1 after end. A
        /// zero-length activity divides by zero and yields infinity or NaN.
        /// </summary>
        public static float ProgressForActivity(common.Core.DaltavioActivity activity, common.CurrentDevice device)
        {
            DateTime start = activity.GetActualStartTime(device);
            DateTime end = activity.GetActualEndTime(device);

            TimeSpan timeSpan = end - start;
            return (float) ((DateTime.Now - activity.GetActualStartTime(device)).TotalMilliseconds / timeSpan.TotalMilliseconds);
        }

        /// <summary>
        /// Zero-padded 24-hour "HH:mm", e.g. 7:05 becomes "07:05".
        /// </summary>
        public static string DateTimeToDigitalTime(DateTime dateTime)
        {
            string hour = dateTime.Hour.ToString();
            string minute = dateTime.Minute.ToString();

            if(hour.Length <= 1)
            {
                hour = "0" + hour;
            }

            if(minute.Length <= 1)
            {
                minute = "0" + minute;
            }

            return hour + ":" + minute;
        }

        /// <summary>
        /// Day-first "dd/MM" with no year, e.g. 3 March becomes "03/03".
        /// </summary>
        public static string DateTimeToDigitalDate(DateTime dateTime)
        {
            string day = dateTime.Day.ToString();
            string month = dateTime.Month.ToString();

            if (day.Length <= 1)
            {
                day = "0" + day;
            }

            if (month.Length <= 1)
            {
                month = "0" + month;
            }

            return day + "/" + month;
        }

        /// <summary>
        /// The next fire time is snapped to the whole minute and then moved 25 s earlier. For a
        /// 10:30 slot that means firing at 10:29:35.
        /// </summary>
        public static DateTime NextBackgroundUpdateFireTime(common.Storage.UserSettings.UpdateFrequency frequency)
        {
            // The slot is looked for from 30 s ahead, so that firing 25 s before it is still ahead of
            // now: the update that fires at 10:29:35 sets the next for 10:44:35, not 10:29:35 again.
            DateTime time = NextBackgroundUpdateFireTime(frequency, DateTime.Now.AddSeconds(30));

            // Snap the time to the whole minute
            time = time.AddSeconds(-time.Second);
            time = time.AddMilliseconds(-time.Millisecond);

            // Fire 25 seconds ahead of the schedule
            time = time.AddSeconds(-25);
            return time;
        }

        /// <summary>
        /// Steps forward from midnight today in frequency-sized increments until reaching startTime
        /// or later, which aligns the slots to the clock. Any frequency not listed returns midnight
        /// today, which is in the past.
        /// </summary>
        private static DateTime NextBackgroundUpdateFireTime(common.Storage.UserSettings.UpdateFrequency frequency, DateTime startTime)
        {
            DateTime now = startTime;
            DateTime time = DateTime.Today;

            if (frequency == common.Storage.UserSettings.UpdateFrequency.FifteenMinutes)
            {
                for (; time < now; time = time.AddMinutes(15)) ;
            }

            if (frequency == common.Storage.UserSettings.UpdateFrequency.ThirtyMinutes)
            {
                for (; time < now; time = time.AddMinutes(30)) ;
            }

            if (frequency == common.Storage.UserSettings.UpdateFrequency.OneHour)
            {
                for (; time < now; time = time.AddHours(1)) ;
            }

            if (frequency == common.Storage.UserSettings.UpdateFrequency.SixHours)
            {
                for (; time < now; time = time.AddHours(6)) ;
            }

            if (frequency == common.Storage.UserSettings.UpdateFrequency.TwelveHours)
            {
                for (; time < now; time = time.AddHours(12)) ;
            }

            return time;
        }

        /// <summary>
        /// Measures milliseconds from 1970-01-01 with Kind Unspecified, so a local dateTime is
        /// counted as if it were UTC.
        /// </summary>
        public static long DateTimeToEpcochMS(DateTime dateTime)
        {
            return (long)(dateTime - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }
    }
}
