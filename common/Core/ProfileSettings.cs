/*
 * Holds one profile's notification, vibration and early start/end settings, with a factory for
 * default values.
 */
using System;
namespace common.Core
{
    class ProfileSettings
    {
        public string ProfileId{ get; set; }

        public int NotifyBeforeEnd { get; set; }
        public Boolean EnableNotifyBeforeEnd { get; set; }
        public Boolean EnableNotifyHalfway { get; set; }
        public Boolean EnableNotifyStart { get; set; }

        public Boolean EnableReminderBeforeStart { get; set; }
        public int ReminderBeforeStart { get; set; }
        public int VibrationStrength { get; set; }
        public Boolean AllowEarlyStart { get; set; }
        public Boolean AllowEarlyEnd { get; set; }
        public Boolean Vnext { get; set; }

        /// <summary>
        /// The property names match the notification and early-start fields on DaltavioActivity.
        /// </summary>
        public static ProfileSettings GetDefaultProfileSettings(string profileId){

            // The defaults turn on every notification and the start reminder, and disallow both
            // early start and early end.
            return new ProfileSettings{
                ProfileId = profileId,
                NotifyBeforeEnd = 2,
                EnableNotifyBeforeEnd = true,
                EnableNotifyHalfway = true,
                EnableNotifyStart = true,
                EnableReminderBeforeStart = true,
                ReminderBeforeStart = 5,
                VibrationStrength = 500,
                AllowEarlyStart = false,
                AllowEarlyEnd = false,
                Vnext = true
            };

        }
    }
}
