/*
 * Prepares the shared Phone singleton and other static service holders with Android
 * implementations before app code uses them. EnsureSetup sets native storage, the device type and
 * the Android API level on every call. SetupManagers then installs each manager only when its slot
 * is still null, so repeated calls keep the instances made by the first call.
 */
using Android.Content;
using Android.OS;
using common;
using common.Core;
using Plugin.CurrentActivity;
using System;
using galsarex.android.Main.AndroidWearSync;
using galsarex.android.Main.BackgroundUpdates;
using galsarex.android.Main.Core;
using galsarex.android.Main.Notifications;
using galsarex.android.Main.PushNotifications;
using galsarex.android.Main.Storage;
using galsarex.android.Main.Tools;
using galsarex.Core;
using galsarex.Storage;
using galsarex.Tools;

namespace galsarex.android
{
    public class AndroidSetup
    {
        public static void EnsureSetup(Context context)
        {
            DateTime start = DateTime.Now;

            Console.WriteLine("AndroidSetup - Ensure Setup called at " + start);

            // Storage is replaced on every call, unlike the guarded managers below, with an object
            // built from the context passed in.
            galsarex.Storage.Storage.SetNativeStorage(new NativeStorageAndroid(context));

            // The device type set here is what BackupUpdateBackend checks to choose its comment.
            Phone.Instance.type = CurrentDevice.Type.Android;
            // Build.VERSION.Sdk holds the API level as text, for example "28", which is parsed to
            // an int.
            Phone.Instance.AndroidDeviceAPI = int.Parse(Android.OS.Build.VERSION.Sdk);

            SetupManagers(context);

            Console.WriteLine("AndroidSetup - Finished Ensure Setup after " + (DateTime.Now - start).TotalMilliseconds +" milliseconds");
        }

        /// <summary>
        /// Callers pass different contexts (MainActivity passes itself, the background receiver
        /// passes the application context), so the keyboard hider and wear sync manager are built
        /// with whichever context the first call supplied.
        /// </summary>
        private static void SetupManagers(Context context)
        {
            if(KeyboardHider.Instance == null)
            {
                Console.WriteLine("AndroidSetup - New KeyboardHider hider created");
                KeyboardHider.SetKeyboardHider(new KeyboardHiderAndroid(context));
            }

            if (Phone.Instance.SecureSettings == null)
            {
                Console.WriteLine("AndroidSetup - New SecureSettings created");
                Phone.Instance.SetSecureSettings(new SecureSettingsAndroid());
            }
           
            if(Phone.Instance.FileSystemCache == null)
            {
                Console.WriteLine("AndroidSetup - New FileSystemCache created");
                // Built with the application context rather than the context argument.
                Phone.Instance.FileSystemCache = new FileSystemCacheAndroid(global::Android.App.Application.Context);
            }
               
            if(Phone.Instance.BackgroundUpdateManager == null)
            {
                Console.WriteLine("AndroidSetup - New BackgroundUpdateManager created");
                // Registers the shared BackgroundUpdateManagerAndroid instance instead of a new
                // object.
                Phone.Instance.SetBackgroundUpdateManager(BackgroundUpdateManagerAndroid.Instance);
            }
                
            if(Phone.Instance.NotificationManager == null)
            {
                Console.WriteLine("AndroidSetup - New NotificationManager created");
                Phone.Instance.SetNotificationManager(new NotificationManagerAndroid());
            }

            if(Phone.Instance.SoundVibrationManager == null)
            {
                Console.WriteLine("AndroidSetup - New SoundVibrationManager created");
                Phone.Instance.SetSoundVibrationManager(new SoundVibrationManagerAndroid());
            }
         

            if(Phone.Instance.WatchSyncManager == null)
            {
                Console.WriteLine("AndroidSetup - New WatchSyncManager created");
                Phone.Instance.SetWatchSyncManager(new AndroidWearSyncManager(context));
            }
               
            if(Phone.Instance.DeviceTokenBuilder == null)
            {
                Console.WriteLine("AndroidSetup - New DeviceTokenBuilder created");
                Phone.Instance.DeviceTokenBuilder = DeviceTokenBuilderAndroid.Instance();
            }

            if(AppRateHandler.AppRater == null)
            {
                Console.WriteLine("AndroidSetup - New AppRater created");
                AppRateHandler.AppRater = new AppRater();
            }

            if(ImageHandler.Handler == null)
            {
                Console.WriteLine("AndroidSetup - New ImageHandler");
                ImageHandler.Handler = new ImageHandlerAndroid();
            }

            // Not guarded by a null check, so each EnsureSetup call installs a new emoji loader
            // and permission checker.
            EmojiLoader.SetNativeEmojiLoader(new EmojiLoaderAndroid());

            PermissionHandler.SetPermissionChecker(new PermissionCheckerAndroid());
        }
    }
}
