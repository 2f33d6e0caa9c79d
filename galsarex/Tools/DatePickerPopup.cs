/*
 * Holds one platform-supplied DatePickerIOS and forwards date-picker requests to it. Until
 * CurrentDatePickerIOS is set, a launch only logs an error and the callback never runs.
 */
using System;

namespace galsarex.Tools
{
    public static class DatePickerPopup
    {
        public static DatePickerIOS CurrentDatePickerIOS = null;

        public abstract class DatePickerIOS
        {
            /// <summary>
            /// Present modal date picker and call back with selected Date
            /// </summary>
            public abstract void LaunchDialogue(Action<DateTime> callback);
        }

        public static void LaunchDatePickerDialogue(Action<DateTime> callback)
        {
            if (CurrentDatePickerIOS == null)
            {
                Console.WriteLine("DatePickerPopup - ERROR. DatePicker is null");
                return;
            }
            CurrentDatePickerIOS.LaunchDialogue(callback);
        }
    }
}
