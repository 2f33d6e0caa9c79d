/*
 * Shows a system notification for a scheduled activity or question event when an intent matching
 * this receiver's filter arrives while the app is in the background. OnReceive drops intents that
 * arrive within three seconds of the last launched notification, sets up the notification channel
 * and app state, reloads the stored schedule, and stops early if the app is in the foreground.
 * LaunchNotification checks the user's per-type setting, builds the notification with a
 * type-specific large icon and a tap action that opens MainActivity, posts it, plays the type's
 * external vibration and asks the notification manager to set up the following notifications. The
 * static LastLaunchedNotification timestamp is shared across receiver instances and is the only
 * debounce state.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using common.Core;
using System;
using galsarex.android.Main.Core;
using galsarex.android.Main.Notifications;
using galsarex.android.Main.Tools;
using Android.Support.V4.App;
using Xamarin.Forms.Platform.Android;
using NotificationManager = Android.App.NotificationManager;



namespace galsarex.android
{
    /// <summary>
    /// The receiver listens for the one action string in the filter; the extras it reads are named
    /// by TitleKey, TextKey, ObjectIdKey and NotificationTypeKey.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(new[] { "galsarex.android.notifiation.intent.id" })]
    public class NotificationReceiver : BroadcastReceiver
    {
        // Assigned only by EnsureSetup and only on API 26 and above, so it stays null on older
        // versions, where posting goes through NotificationManagerCompat instead.
        NotificationManager managerAndroid;        
        
        // Used as the channel id both when the channel is created in EnsureSetup and when the
        // builder is made on API 26+, so the two must stay equal for the notification to land in a
        // registered channel.
        static public string PRIMARY_CHANNEL = "Activity_Notifications";

        // Extra keys; whatever puts these extras on the intent must use exactly the same strings.
        static public readonly string ProfileIdKey      = "galsarex.android.profileIdKey";
        static public readonly string TitleKey          = "galsarex.android.titleKey";
        static public readonly string TextKey           = "galsarex.android.textKey";
        static public readonly string ObjectIdKey       = "galsarex.android.objectIdKey";
        static public readonly string NotificationTypeKey       = "galsarex.android.NotificationTypeKey";

        // Static, so it outlives individual receiver instances within the process; MinValue means
        // nothing has launched yet, so the first intent is never debounced.
        static public DateTime LastLaunchedNotification = DateTime.MinValue;

        void EnsureSetup()
        {
            // Build.VERSION.Sdk is the API level as a string, parsed here so it can be compared
            // numerically.
            int androidVersion = int.Parse(Build.VERSION.Sdk);

            // Runs once per receiver instance; re-creating a channel with an existing id is
            // allowed on Android and keeps any settings the user changed on it.
            if (managerAndroid == null && androidVersion >= 26)// Android Oreo
            {
                managerAndroid = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);

                // High importance lets the notification appear as a heads-up banner.
                NotificationChannel notificationChannel = new NotificationChannel(PRIMARY_CHANNEL, "Activity Notifications", NotificationImportance.High);
                notificationChannel.LightColor = (int)Color.Blue;
                notificationChannel.LockscreenVisibility = NotificationVisibility.Public;

                managerAndroid.CreateNotificationChannel(notificationChannel);
            }
        }

        #region OnReceive

        //When a notification is hit
        public override void OnReceive(Context context, Intent intent)
        {
            // Example: a notification launched at t=0 s; an intent at t=2 s is dropped because 2 <
            // 3, while one at t=3 s goes through.
            if (JustLaunchedNotification())
            {
                System.Console.WriteLine($"NotificationReceiver - NotificationReceiver received intent at {DateTime.Now}, but a previous one was just launched. Aborting notification");
                return;
            }

            System.Console.WriteLine($"NotificationReceiver - NotificationReceiver received intent at {DateTime.Now}");

            // Setup must come before LoadStoredSchedule, and the schedule must be loaded before
            // LaunchNotification, because CreateLargeIconBitmap looks up the activity by id in
            // that schedule.
            EnsureSetup();
            AndroidSetup.EnsureSetup(Application.Context);
            Phone.Instance.DaltavioSchedule.LoadStoredSchedule(false);

            // The schedule is reloaded even when this check skips the notification, and
            // LastLaunchedNotification is not touched here, so a skipped intent does not start a
            // debounce window.
            if (Phone.Instance.ApplicationStateManager.ApplicationInForeground)
            {
                System.Console.WriteLine($"NotificationReceiver - Application detected to be in the foreground - Skipping showing external notification at {DateTime.Now}");
                return; // Don't show another notification popup if the app is already open
            }


            System.Console.WriteLine($"NotificationReceiver - Application detected to be in the background - Showing external notification at {DateTime.Now}");
            LaunchNotification(intent);
        }

        bool JustLaunchedNotification()
        {
            // True while fewer than three seconds have passed since the last launch; with the
            // initial MinValue this is false.
            return DateTime.Now < LastLaunchedNotification.AddSeconds(3);
        }

        #endregion

        #region Launch Notification

        void LaunchNotification(Intent intent)
        {
            // If the type matches none of the NotificationObject types, AllowNotification returns
            // false and nothing is shown.
            string notificationType = intent.GetStringExtra(NotificationTypeKey);

            // Stamped before the settings check, so a notification the user has turned off still
            // starts the three-second window.
            LastLaunchedNotification = DateTime.Now;

            // Check if user has allowed notifications
            if (!AllowNotification(notificationType))
            {
                System.Console.WriteLine($"NotificationReceiver - Aborting launch of external notification as  user has turned them off in the settings");
                return;
            }

            int icon = Resource.Drawable.daltavio237;
            string title = intent.GetStringExtra(TitleKey);
            string text = intent.GetStringExtra(TextKey);

            // Null when no large icon applies or building it failed; the notification is then
            // shown without one.
            Bitmap largeIconBitmap = CreateLargeIconBitmap(intent);

            // Setup notification
            int androidVersion = int.Parse(Build.VERSION.Sdk);
            Notification.Builder notificationBuilder;
            if (androidVersion >= 26)// Android Oreo
            {
                // On API 26+ the builder must be tied to the channel registered in EnsureSetup.
                notificationBuilder = new Notification.Builder(Application.Context, PRIMARY_CHANNEL);
                // Keeps the notification on this device instead of bridging it to connected
                // devices such as wearables.
                notificationBuilder.SetLocalOnly(true);
            }
            else
            {
                notificationBuilder = new Notification.Builder(Application.Context);
            }

            notificationBuilder                                     
                .SetSmallIcon(icon)
                .SetContentTitle(title)
                .SetContentText(text)
                .SetShowWhen(true);

            // Launch MainActivity on click
            Intent resultIntent = new Intent(Application.Context, typeof(MainActivity));

            // ClearTop with SingleTop brings an existing MainActivity to the front rather than
            // stacking a new copy.
            resultIntent.SetFlags(ActivityFlags.ClearTop | ActivityFlags.SingleTop);
            // Request code 0 with UpdateCurrent means every notification shares one PendingIntent,
            // whose extras are replaced each time.
            PendingIntent resultPendingIntent = PendingIntent.GetActivity(Application.Context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
            notificationBuilder.SetContentIntent(resultPendingIntent);

            // Set large icon
            if (largeIconBitmap != null)
            {
                notificationBuilder.SetLargeIcon(largeIconBitmap);
            }

            // Posting with an id that is already shown replaces that notification, so question
            // notifications get their own id and never replace activity ones, while all other
            // types share ID and replace each other.
            int id = NotificationManagerAndroid.ID;
            if (notificationType == NotificationObject.QuestionStart)
            {
                id = NotificationManagerAndroid.QUESTION_ID;
            }

            if (androidVersion >= 26)
            {
                // Tapping dismisses it, as the flag below does on older versions.
                notificationBuilder.SetAutoCancel(true);
                // managerAndroid was assigned by EnsureSetup in OnReceive before reaching this
                // path.
                managerAndroid.Notify(id, notificationBuilder.Build());
            }
            else
            {
                Notification notification = notificationBuilder.Build();
                // Assigning Flags replaces any flags the builder set, leaving only AutoCancel.
                notification.Flags = NotificationFlags.AutoCancel;
                NotificationManagerCompat.From(Application.Context).Notify(id, notification);
            }

            // The user's settings for vibrations outside the app decide whether this vibrates.
            InvokeVibration(notificationType);

            // Runs after the notification is posted, so the next ones are scheduled whether or not
            // icon building failed.
            ScheduleFollowingNotifications();            
        }

        void ScheduleFollowingNotifications()
        {
            // The Phone singleton's managers may be unset when the receiver runs; missing ones are
            // filled with the Android implementations before SetupNotifications is called.
            if (Phone.Instance.NotificationManager == null)
            {
                System.Console.WriteLine($"NotificationReceiver - NotificationManager was null. Created a new one");
                Phone.Instance.SetNotificationManager(new NotificationManagerAndroid());
            }

            if (Phone.Instance.SoundVibrationManager == null)
            {
                System.Console.WriteLine($"NotificationReceiver - SoundVibrationManager was null. Created a new one");
                Phone.Instance.SetSoundVibrationManager(new SoundVibrationManagerAndroid());
            }
            
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        #endregion

        #region Creating notification bitmap

        // For start and change events the icon comes from the activity found by ObjectIdKey;
        // reminder, halfway and done events use fixed mipmap images; any other type gets null.
        Bitmap CreateLargeIconBitmap(Intent intent)
        {
            string notificationType = intent.GetStringExtra(NotificationTypeKey);

            if (notificationType == NotificationObject.ActivityStart || notificationType == NotificationObject.ActivityChange)
            {
                // Any exception while building, such as a color string ParseColor cannot read, is
                // logged and turned into null so the notification still shows.
                try
                {
                    // Retrieve active activity
                    string objectId = intent.GetStringExtra(ObjectIdKey);
                    DaltavioActivity activity = Phone.Instance.DaltavioSchedule.GetActivityById(objectId);

                    if (activity == null)
                    {
                        System.Console.WriteLine($"NotificationReceiver - >> ERROR << - Failed to create bitmap. Activity was null");
                        return null;
                    }

                    Drawable icon = IconManagerAndroid.Instance().GetDrawable(activity.Icon);

                    // The colored-emoji check comes first, so an activity that passes both checks
                    // gets the colored, rounded version.
                    if (activity.HasColoredIconEmoji())
                    {
                        // Add a custom color to a transparent activity icon (emoji)
                        BitmapDrawable marginIcon = ImageConverter.AddMarginToEmojiDrawable(icon);
                        // ParseColor accepts forms such as #RRGGBB or #AARRGGBB and throws on
                        // anything it cannot parse, which the catch below handles.
                        Color color = Color.ParseColor(activity.ProgressBarColorHex);
                        LayerDrawable layerDrawable = ImageConverter.AddColor(marginIcon, color);
                        Drawable drawableResult = ImageConverter.LayerDrawableToRoundDrawable(layerDrawable, Application.Context);
                        return ImageConverter.DrawableToBitmap(drawableResult);
                    }
                    else
                    {
                        if (activity.HasIconEmoji())
                        {
                            // Use original image
                            return ImageConverter.DrawableToBitmap(icon);
                        }
                        else
                        {
                            // Round original image
                            Drawable drawableResult = ImageConverter.DrawableToRoundDrawable(icon, Application.Context);
                            return ImageConverter.DrawableToBitmap(drawableResult);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine($"NotificationReceiver - Failed to create bitmap with exception {ex}");
                    return null;
                }
            }
            else if (notificationType == NotificationObject.ActivityReminder)
            {
                // Decoded fresh from resources on every call; nothing is cached.
                return BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Mipmap.activity_change);
            }
            else if (notificationType == NotificationObject.ActivityHalfway)
            {
                return BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Mipmap.activity_new_halfway);
            }
            else if (notificationType == NotificationObject.ActivityDone)
            {
                return BitmapFactory.DecodeResource(Application.Context.Resources, Resource.Mipmap.activity_new_done);
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Returns true if notification is allowed 
        /// </summary>
        bool AllowNotification(string notificationType)
        {
            // Question notifications skip the settings check and are always shown, without loading
            // user settings.
            if (notificationType == NotificationObject.QuestionStart)
            {
                return true;
            }

            // Settings are loaded from the repository on every call, so a change the user makes
            // takes effect on the next notification.
            common.Storage.UserSettings userSettings = Phone.Instance.Repository.LoadUserSettings();

            if (notificationType == NotificationObject.ActivityReminder)
            {
                return userSettings.AllowActivityReminderBannerNotifications;
            }
            else if (notificationType == NotificationObject.ActivityStart || notificationType == NotificationObject.ActivityChange)
            {
                return userSettings.AllowActivityStartBannerNotifications;
            }
            else if (notificationType == NotificationObject.ActivityHalfway)
            {
                return userSettings.AllowActivityHalfwayBannerNotifications;
            }
            else if (notificationType == NotificationObject.ActivityDone)
            {
                return userSettings.AllowActivityDoneBannerNotifications;
            }

            // Unknown types, including a missing type extra that matches no constant, are
            // rejected.
            System.Console.WriteLine($"NotificationManagerAndroid - >> WARNING << -  Attempting to launch external notification of unknown type. Launch canceled");
            return false;
        }

        // Start and change share one hook; a type matching none of the branches plays nothing.
        void InvokeVibration(string notificationType)
        {
            if (notificationType == NotificationObject.ActivityReminder)
            {
                Phone.Instance.SoundVibrationManager.OnActivityReminderExternal();
            }
            else if (notificationType == NotificationObject.ActivityStart || notificationType == NotificationObject.ActivityChange)
            {
                Phone.Instance.SoundVibrationManager.OnActivityStartExternal();
            }
            else if (notificationType == NotificationObject.ActivityHalfway)
            {
                Phone.Instance.SoundVibrationManager.OnActivityHalfwayExternal();
            }
            else if (notificationType == NotificationObject.ActivityDone)
            {
                Phone.Instance.SoundVibrationManager.OnActivityDoneExternal();
            }
            else if (notificationType == NotificationObject.QuestionStart)
            {
                Phone.Instance.SoundVibrationManager.OnQuestionStartExternal();
            }
        }

        // Builds a fixed-text notification on the same channel and with the same id as activity
        // notifications, so it replaces any activity notification already shown; on API 26+ it
        // needs EnsureSetup to have run first, because managerAndroid is only assigned there.
        void LaunchTestNotification()
        {
            int icon = Resource.Drawable.daltavio237;
            string title = "Test title";
            string text = "Test text";
            Bitmap largeIconBitmap = null;

            // Setup notification
            int androidVersion = int.Parse(Build.VERSION.Sdk);
            Notification.Builder notificationBuilder;
            if (androidVersion >= 26)// Android Oreo
            {
                notificationBuilder = new Notification.Builder(Application.Context, PRIMARY_CHANNEL);
                notificationBuilder.SetLocalOnly(true);
            }
            else
            {
                notificationBuilder = new Notification.Builder(Application.Context);
            }
            notificationBuilder
                    .SetSmallIcon(icon)
                    .SetContentTitle(title)
                    .SetContentText(text)
                    .SetShowWhen(true);

            // Launch MainActivity on click
            MainActivity context = MainActivity.Instance;
            // The tap action is attached only when a MainActivity instance exists; otherwise
            // tapping opens nothing.
            if (context != null)
            {
                Intent resultIntent = new Intent(context, typeof(MainActivity));
                PendingIntent resultPendingIntent = PendingIntent.GetActivity(context, 0, resultIntent, PendingIntentFlags.UpdateCurrent);
                notificationBuilder.SetContentIntent(resultPendingIntent);
            }


            // Set large icon
            if (largeIconBitmap != null)
            {
                notificationBuilder.SetLargeIcon(largeIconBitmap);
            }

            int id = NotificationManagerAndroid.ID;

            if (androidVersion >= 26)
            {
                // Tapping dismisses it, as the flag below does on older versions.
                notificationBuilder.SetAutoCancel(true);
                managerAndroid.Notify(id, notificationBuilder.Build());
            }
            else
            {
                Notification notification = notificationBuilder.Build();
                notification.Flags = NotificationFlags.AutoCancel;
                NotificationManagerCompat.From(Application.Context).Notify(id, notification);
            }
        }
    }
}
