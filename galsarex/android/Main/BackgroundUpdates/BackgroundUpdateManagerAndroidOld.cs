namespace galsarex.android.Main.BackgroundUpdates
{
    /// <summary>
    /// Holds no code and is kept only for its reference notes.
    /// </summary>
    class BackgroundUpdateManagerAndroidOld
    {
        // https://developer.android.com/training/background-jobs/alarms
        // https://developer.xamarin.com/guides/android/application_fundamentals/notifications/local_notifications/
        // OBSOLETE! - See the BackgroundUpdateManagerAndroid instead
    }
}
