/*
 * Holds a user's switches for the four kinds of activity banner notification, for internal and
 * external vibrations, whether a watch app is installed, and how often background updates run,
 * plus a factory that builds the starting set.
 */
using common.Core;
using common.Tools;
using Newtonsoft.Json;

namespace common.Storage
{
    class UserSettings
    {

        /// <summary>
        /// Never is the first member and so has the value 0, which means a default-initialized
        /// frequency holds Never rather than any interval.
        /// </summary>
        public enum UpdateFrequency
        {
            Never,
            FifteenMinutes,
            ThirtyMinutes,
            OneHour,
            SixHours,
            TwelveHours
        };

        public bool AllowActivityDoneBannerNotifications { get; set; }
        public bool AllowActivityReminderBannerNotifications { get; set; }
        public bool AllowActivityStartBannerNotifications { get; set; }
        public bool AllowActivityHalfwayBannerNotifications { get; set; }

        public bool AllowInternalVibrations { get; set; }
        public bool AllowExternalVibrations { get; set; }

        public bool WatchAppInstalled { get; set; }

        public UpdateFrequency BackgroundUpdateFrequency;

        /// <summary>
        /// Defaults turn all four banner kinds on, both vibration kinds off, assume no watch app
        /// and update hourly; a plain new UserSettings() would instead have every flag false and
        /// the frequency Never.
        /// </summary>
        public static UserSettings GetDefaultUserSettings()
        {
            return new UserSettings()
            {
                AllowActivityDoneBannerNotifications = true,
                AllowActivityReminderBannerNotifications = true,
                AllowActivityStartBannerNotifications = true,
                AllowActivityHalfwayBannerNotifications = true,
                WatchAppInstalled = false,
                AllowInternalVibrations = false,
                AllowExternalVibrations = false,
                BackgroundUpdateFrequency = UpdateFrequency.OneHour
            };
            
        }
    }
}
