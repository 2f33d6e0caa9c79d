// Stand-in for the plugins' Android parts the head calls: Plugin.Settings (kept in the default
// shared preferences, as the plugin does on Android), Plugin.CurrentActivity, and CarouselView's
// Android renderer, which has nothing to set up here.
using Android.App;
using Android.OS;
using Android.Preferences;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool AddOrUpdateValue(string key, string value);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new SettingsImplementation();

        class SettingsImplementation : ISettings
        {
            public string GetValueOrDefault(string key, string defaultValue)
            {
                return PreferenceManager.GetDefaultSharedPreferences(Application.Context).GetString(key, defaultValue);
            }

            public bool AddOrUpdateValue(string key, string value)
            {
                PreferenceManager.GetDefaultSharedPreferences(Application.Context).Edit().PutString(key, value).Apply();
                return true;
            }
        }
    }
}

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        void Init(Activity activity, Bundle bundle);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        class CurrentActivityImplementation : ICurrentActivity
        {
            public void Init(Activity activity, Bundle bundle) { }
        }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        public static void Init() { }
    }
}
