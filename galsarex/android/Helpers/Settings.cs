/*
 * Exposes string settings through the Plugin.Settings store returned by CrossSettings.Current.
 * Each property reads with GetValueOrDefault and writes with AddOrUpdateValue under its own key
 * constant. The token getters fall back to an empty string, so callers get empty text rather than
 * null when nothing was saved, while DebugToken has its own fallback text. GetValue and SetValue
 * give the same access for any key.
 */
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace galsarex.android.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static class Settings
    {
        private const string AccessTokenKey = "AccessTokenKey";
        private const string RefreshTokenKey = "RefreshTokenKey";
        private const string DeviceTokenKey = "DeviceTokenKey";
        private const string DebugTokenKey = "DebugTokenKey";
    
        /// <summary>
        /// Looked up on every access instead of being stored in a field, so each read and write
        /// goes through CrossSettings.Current at that moment.
        /// </summary>
        private static ISettings AppSettings
        {
            get
            {
                return CrossSettings.Current;
            }
        }

        public static string AccessToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(AccessTokenKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue (AccessTokenKey, value);
            }
        }

        public static string DeviceToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(DeviceTokenKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue (DeviceTokenKey, value);
            }
        }

        public static string RefreshToken
        {
            get
            {
                return AppSettings.GetValueOrDefault(RefreshTokenKey, string.Empty);
            }
            set
            {
                AppSettings.AddOrUpdateValue (RefreshTokenKey, value);
            }
        }

        public static string DebugToken
        {
            get
            {
                // Returns this fixed text, not an empty string, until a value has been set.
                return AppSettings.GetValueOrDefault(DebugTokenKey, "Debug Token Default String");
            }
            set
            {
                AppSettings.AddOrUpdateValue (DebugTokenKey, value);
            }
        }

        /// <summary>
        /// Any key is accepted, so GetValue("AccessTokenKey") reads the same entry as the
        /// AccessToken property, and a missing key yields an empty string.
        /// </summary>
        public static string GetValue(string key)
        {
            return AppSettings.GetValueOrDefault(key, string.Empty);
        }

        public static void SetValue(string key, string value)
        {
            AppSettings.AddOrUpdateValue (key, value);
        }
    }
}
