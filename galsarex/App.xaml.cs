/*
 * Starts the Xamarin.Forms app and sends the user to the first-run carousel, the login page or the
 * main page. The choice depends on whether the app was opened before and whether an access token
 * and a current profile id are stored. On iOS the UI culture is set before that choice. A 10 ms
 * timer then polls the main page until it has width, and stores its width and height on the Phone
 * singleton. Phone hands out the shared managers, each fetched from its own Instance call on every
 * property read, plus helpers that are assigned through setters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using galsarex.Core;
using galsarex.Storage;
using galsarex.translation;
using Xamarin.Forms;
using common;
using common.Core;
using common.Storage;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
namespace galsarex
{
    public partial class App : Xamarin.Forms.Application
    {
        public App()
        {
            if (Device.RuntimePlatform == "iOS")
            {
                // The resource culture and the platform locale both come from the ILocalize
                // service. An empty Page is then set so Current.MainPage is not null on iOS before
                // routing.
                System.Globalization.CultureInfo ci = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                galsarex.translation.AppResource.Culture = ci;
                DependencyService.Get<ILocalize>().SetLocale(ci);
                Current.MainPage = new Page();
            }
            SetupApplicationState();
            // Device.StartTimer repeats while the callback returns true, so SetDeviceDimensions
            // runs every 10 ms until it returns false.
            Device.StartTimer(TimeSpan.FromMilliseconds(10), SetDeviceDimensions);
        }

        private void SetupApplicationState()
        {
            // ApplicationOpenedBefore stores its key the first time it runs, so later calls return
            // true and skip the carousel.
            if (!ApplicationOpenedBefore())
            {
                CarouselPageEntry();
                return;
            }
            string token = Phone.Instance.Repository.LoadAccessToken();
            // A null or empty token, or a null or empty profile id, sends the user to login.
            if (token == null || token == "" || Phone.Instance.ProfileManager.GetCurrentProfileId() == null || Phone.Instance.ProfileManager.GetCurrentProfileId() == "")
            {
                LoginPageEntry();
                return;
            }
            MainPageEntry();

        }

        private void CarouselPageEntry()
        {
            System.Console.WriteLine("Galsarex - CarouselPage entry");
            PageManager.Instance().SwitchToCarouselPage(false);
        }

        private void LoginPageEntry()
        {
            System.Console.WriteLine("Galsarex - LoginPage entry");
            Phone.Instance.ApplicationStateManager.LogOut();
            PageManager.Instance().SwitchToLoginPage(false);
        }

        private void MainPageEntry()
        {
            System.Console.WriteLine("Galsarex - MainPage entry");
            // The stored schedule and questions are loaded into the singletons before Login runs
            // and before the master page is shown.
            LoadPreviouslyStoredScheduleAndQuestions();
            Phone.Instance.ApplicationStateManager.Login();
            PageManager.Instance().SwitchToMasterPage(false);
        }

        bool SetDeviceDimensions()
        {
            // Returning true keeps the timer running. A missing page or a width under 10 counts as
            // not laid out yet.
            if (Xamarin.Forms.Application.Current.MainPage == null || Xamarin.Forms.Application.Current.MainPage.Width < 10)
            {
                return true;
            }
            Phone.Instance.Width = (float) Xamarin.Forms.Application.Current.MainPage.Width;
            Phone.Instance.Height = (float) Xamarin.Forms.Application.Current.MainPage.Height;
            System.Console.WriteLine("App - Screen width = " + Phone.Instance.Width + " and height = " + Phone.Instance.Height);
            return false;
        }

        private void LoadPreviouslyStoredScheduleAndQuestions()
        {
            List<DaltavioActivity> activities = Phone.Instance.Repository.LoadSchedule();
            List<DaltavioQuestion> questions = Phone.Instance.Repository.LoadQuestions();
            Phone.Instance.DaltavioSchedule.SetSchedule(activities);
            Phone.Instance.DaltavioQuestionManager.SetQuestions(questions);
        }

        private bool ApplicationOpenedBefore()
        {
            string key = "applicationOpenedBefore";
            if (this.Properties.ContainsKey(key))
            {
                System.Console.WriteLine("Daltavio App - Application has been opened before");
                return true;
            }
            else
            {
                System.Console.WriteLine("Daltavio App - Application has not been opened before");
                this.Properties.Add(key, true);
                return false;
            }
        }

        /// <summary>
        /// Start handling is delegated to the application state manager singleton.
        /// </summary>
        protected override void OnStart()
        {
            Phone.Instance.ApplicationStateManager.OnApplicationStart();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
    class Phone : CurrentDevice
    {
        #region Singleton
        private static Phone instance;
        private Phone()
        {
            Phone.instance = this;
        }
        /// <summary>
        /// The single Phone is created on first read.
        /// </summary>
        public static Phone Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new Phone();
                }
                return instance;
            }
        }
        #endregion
        
        public bool HasCurvedTop = false;
        public float Width;
        public float Height;
        public int AndroidDeviceAPI = -1;
        private common.Core.NotificationManager notificationManager;
        private common.Core.BackgroundUpdateManager backgroundUpdateManager;

        public galsarex.Storage.SecureSettings SecureSettings;
        public galsarex.WatchSync.WatchSyncManager WatchSyncManager;
        public IFileSystemCache FileSystemCache;
        public galsarex.Core.SoundVibrationManager SoundVibrationManager;

        /// <summary>
        /// Both methods compare the type field against CurrentDevice.Type values.
        /// </summary>
        public bool IsAndroid()
        {
            return type == Type.Android;
        }

        public bool IsIPhone()
        {
            return type == Type.iPhone;
        }

        /// <summary>
        /// Each manager property passes the static Phone to its Instance method on every read.
        /// DaltavioQuestionManager, for one, keeps only the device from its first call.
        /// </summary>
        public override DaltavioSchedule DaltavioSchedule
        {
            get { return DaltavioSchedule.Instance(instance); }
        }

        public override DaltavioQuestionManager DaltavioQuestionManager
        {
            get { return DaltavioQuestionManager.Instance(instance); }
        }

        public override FeedbackManager FeedbackManager
        {
            get { return FeedbackManager.Instance(instance); }
        }

        public override ProfileManager ProfileManager
        {
            get { return ProfileManager.Instance(instance); }
        }

        public override IRepository Repository
        {
            get { return RepositoryPhone.Instance;}
        }

        public override IAlarmManager AlarmManager
        {
            get { return AlarmManagerPhone.Instance(instance); }
        }

        public override ApplicationStateManager ApplicationStateManager
        {
            get { return ApplicationStateManagerPhone.Instance(); }
        }

        /// <summary>
        /// This is null until SetNotificationManager is called, and the same holds for
        /// BackgroundUpdateManager.
        /// </summary>
        public override common.Core.NotificationManager NotificationManager
        {
            get { return this.notificationManager; }
        }

        public common.Core.BackgroundUpdateManager BackgroundUpdateManager
        {
            get { return this.backgroundUpdateManager; }
        }

        public galsarex.Billing.InAppPurchaseManager InAppPurchaseManager
        {
            get { return galsarex.Billing.InAppPurchaseManager.Instance(); }
        }

        public void SetNotificationManager(common.Core.NotificationManager manager)
        {
            this.notificationManager = manager;
        }

        public void SetBackgroundUpdateManager(common.Core.BackgroundUpdateManager manager)
        {
            this.backgroundUpdateManager = manager;
        }

        public void SetSecureSettings(galsarex.Storage.SecureSettings settings)
        {
            this.SecureSettings = settings;
        }

        public void SetWatchSyncManager(galsarex.WatchSync.WatchSyncManager watchSyncManager)
        {
            this.WatchSyncManager = watchSyncManager;
        }

        public void SetSoundVibrationManager(galsarex.Core.SoundVibrationManager soundVibrationManager)
        {
            this.SoundVibrationManager = soundVibrationManager;
        }
    }
}
