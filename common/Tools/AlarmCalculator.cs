/*
 * Computes notification times for an activity from its device-adjusted start and end, taken from
 * GetActualStartTime and GetActualEndTime: the halfway point, the reminder before the start, and a
 * done alert just before the end.
 */
using System;
using common.Core;

namespace common.Tools
{
    class AlarmCalculator
    {
        public static DateTime NotifyHalfway(DaltavioActivity activity, CurrentDevice device)
        {
            DateTime interval_start = activity.GetActualStartTime(device);
            DateTime interval_end = activity.GetActualEndTime(device);

            TimeSpan interval_length = interval_end.Subtract(interval_start);

            // For example, 10:00 to 10:30 gives 10:15. The length is halved as a double of
            // seconds, so an odd number of seconds lands on a half second.
            return interval_start.AddSeconds(interval_length.TotalSeconds / 2);
        }

        public static DateTime ReminderBeforeStart(DaltavioActivity activity, CurrentDevice device) 
        {
            DateTime aStartTime = activity.GetActualStartTime(device);
            int aReminderSeconds = activity.ReminderBeforeStart;

            // ReminderBeforeStart is read as seconds, so a value of 60 puts the reminder one
            // minute before the actual start.
            return aStartTime.AddSeconds(-aReminderSeconds);
        }

        public static DateTime NotifyTaskDone(DaltavioActivity activity, CurrentDevice device)
        {
            DateTime aEndTime = activity.GetActualEndTime(device);

            // The alert fires five seconds before the actual end, for example at 10:29:55 for an
            // activity ending at 10:30.
            return aEndTime.AddSeconds(-5);
        }

    }
}
