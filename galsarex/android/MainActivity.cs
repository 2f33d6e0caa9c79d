/*
 * Serves as the launcher activity that hosts the Xamarin.Forms app and passes Android lifecycle,
 * back-button and activity-result events to shared code. OnCreate runs platform setup, initialises
 * the image cropper, current-activity plugin and Forms, loads App, publishes itself through
 * Instance, and starts the notification and background-update services. OnResume and OnPause
 * report foreground and background changes to the ApplicationStateManager.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Xamarin.Forms.Platform.Android;
using galsarex.android.Main.Core;
using Android.Util;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Plugin.CurrentActivity;
using Stormlion.ImageCropper.Droid;
using Plugin.InAppBilling;
using galsarex.android.Main.Notifications;
using galsarex.android.Main.BackgroundUpdates;
using galsarex.android.Main.Tools;

namespace galsarex.android
{
    /// <summary>
    /// Portrait only; because ScreenSize and Orientation changes are declared as handled, such
    /// changes do not recreate the activity and rerun OnCreate.
    /// </summary>
    [Activity(Label = "Daltavio", Icon = "@drawable/daltavio_app_icon", Theme = "@style/MyTheme", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        /// <summary>
        /// Null until the first OnCreate reaches the assignment, which happens after
        /// LoadApplication.
        /// </summary>
        public static MainActivity Instance;

        protected override void OnCreate(Bundle bundle)
        {
            Console.WriteLine("MainActivity - Daltavio - OnCreate called at " + DateTime.Now);

            base.OnCreate(bundle);

            // Runs before LoadApplication so the Phone managers are already in place when App is
            // constructed.
            AndroidSetup.EnsureSetup(this);

            Stormlion.ImageCropper.Droid.Platform.Init();

            CrossCurrentActivity.Current.Init(this, bundle);

            // Forms must be initialised before LoadApplication creates the App.
            global::Xamarin.Forms.Forms.Init(this, bundle);

            LoadApplication(new App());

            Instance = this;
     
            CarouselView.FormsPlugin.Android.CarouselViewRenderer.Init();

            PrepareServices();
        }

        protected override void OnResume()
        {
            Console.WriteLine("MainActivity - Daltavio - OnResume called at " + DateTime.Now);

            Phone.Instance.ApplicationStateManager.ApplicationDidEnterForeground();

            TextAlignmentHandlerAndroid.Instance().ResetAlignments();

            base.OnResume();
        }

        protected override void OnStart()
        {
            Console.WriteLine("MainActivity - Daltavio - OnStart called at " + DateTime.Now);

            base.OnStart();
        }

        protected override void OnPause()
        {
            Console.WriteLine("MainActivity - Daltavio - OnPause called at " + DateTime.Now);

            Phone.Instance.ApplicationStateManager.ApplicationDidEnterBackground();

            base.OnPause();
        }

        protected override void OnStop()
        {
            Console.WriteLine("MainActivity - Daltavio - OnStop called at " + DateTime.Now);

            base.OnStop();
        }

        protected override void OnDestroy()
        {
            Console.WriteLine("MainActivity - Daltavio - OnDestroy called at " + DateTime.Now);

            base.OnDestroy();
        }

        public override void OnBackPressed()
        {
            // While shared code sets this flag the press is ignored entirely; otherwise an open
            // edit activity view takes it before falling through to the default handling.
            if (galsarex.Core.PageManager.DisableAndroidHardwareBackButton)
            {
                Console.WriteLine("MainActivity - On backbutton pressed. Currently disabled");
                return;
            }

            if(galsarex.UI.EditActivity.EditActivityView.EditActivityShown)
            {
                galsarex.UI.EditActivity.EditActivityView.OnAndroidBackbuttonTapped();
                return;
            }

            base.OnBackPressed();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            Console.WriteLine("MainActivity - OnActivityResult called");

            Stormlion.ImageCropper.Droid.Platform.OnActivityResult(requestCode, resultCode, data);

            // The cropper and billing both receive every result, whatever the request code.
            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Runs on every OnCreate, so a recreated activity starts the services and registers the
        /// receivers again.
        /// </summary>
        private void PrepareServices()
        {
            Intent notificationIntent = new Intent(this, typeof(DaltavioNotificationService));
            StartService(notificationIntent);
            DaltavioNotificationService.RegisterBroadcastReceiver();

            Intent backgroundupdateIntent = new Intent(this, typeof(DaltavioBackgroundUpdateService));
            StartService(backgroundupdateIntent);
            DaltavioBackgroundUpdateService.RegisterBroadcastReceiver();
        }
    }
}
