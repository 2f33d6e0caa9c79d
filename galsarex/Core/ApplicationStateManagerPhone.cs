using System;
using System.Threading.Tasks;
using common.Core;
using galsarex.UI;
using galsarex.UI.IconNavigation;
using galsarex.UI.Menu;
using galsarex.UI.Question;
using Xamarin.Forms;

namespace galsarex.Core
{
    class ApplicationStateManagerPhone : ApplicationStateManager
    {
        static ApplicationStateManagerPhone instance = null;

        private ApplicationStateManagerPhone() : base(Phone.Instance)
        {
            instance = this;
        }

        public static ApplicationStateManagerPhone Instance()
        {
            if (instance == null)
            {
                instance = new ApplicationStateManagerPhone();
            }
            return instance;
        }

        /// <summary>
        /// Only stops the per-second update loop; background updates remain scheduled.
        /// </summary>
        public override void OnApplicationEnteringBackground()
        {
            ApplicationUpdateThread.CancelUpdateThread();
        }

        public override void OnApplicationEnteringForeground()
        {
            // Calling RefreshLayoutStatic will set system state and status bar color correctly. It's called ~.5-1 seconds before first frame is actually visible, which gives android a time to select a status bar color. This is calling regardless of if the AppPage has been visited directly or not
            AppPage.RefreshLayoutStatic();

            // When Daltavio is resumed, the ApplicationUpdateThread is resumed
            ApplicationUpdateThread.ResumeUpdateThread();

            // If a question has been asked, but skipped due to some reason, the we ask the user, now that Daltavio is back in foreground
            QuestionView.ShowPotentialQuestion();

            Phone.Instance.WebApiManager.EnsureDownloadIconQueue();
        }

        public override void OnApplicationStart()
        {
        }

        /// <summary>
        /// Background update setup needs the main thread; profile settings are fetched
        /// fire-and-forget and the result is discarded.
        /// </summary>
        public override void OnLogin()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                Phone.Instance.BackgroundUpdateManager.SetupBackgroundUpdates();
            });

            Task.Run (async () =>
            {
                // Download profile settings
                return await Phone.Instance.ProfileManager.GetCurrentProfileSettings();
            });
        }

        public override void OnExpiredLogOut()
        {
            OnLoOut();
        }

        public override void OnVoluntaryLogOut()
        {
            OnLoOut();
        }

        /// <summary>
        /// Shared by expired and voluntary logouts; clears icon and menu state, then cancels
        /// background updates on the main thread.
        /// </summary>
        void OnLoOut()
        {
            IconsPage.OnLogout();
            MenuView.OnLogout();

            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                Phone.Instance.BackgroundUpdateManager.CancelBackgroundUpdates();
            });
        }
    }
}
