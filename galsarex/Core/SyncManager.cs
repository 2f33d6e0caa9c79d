/*
 * Runs the app's sync. A static entry point hands off to the registered instance, which starts
 * watch sync and checks login. It then pulls the schedule, questions and missing images from the
 * web API, registers for push notifications, sends questions back and transfers everything to the
 * watch. The activity list is refreshed on the UI thread at the start and again after the schedule
 * and question downloads. A flag keeps a second sync from starting while one is still awaiting its
 * calls.
 */
using System;
using galsarex.UI.Menu.Activity;
using galsarex.UI.Menu.Schedule;
using galsarex.Core;

namespace galsarex.Core
{
    class SyncManager
    {
        /// <summary>
        /// Set by the constructor, so the most recently constructed manager is the one
        /// OnApplicationSync uses.
        /// </summary>
        static SyncManager instance;

        private readonly ActivityView activityView;
        private readonly ScheduleView scheduleView;
        private ApplicationUpdateThread applicationUpdateThread;

        bool currentlySyncing = false;

        public SyncManager(ActivityView activityView, 
            ScheduleView scheduleView,
            ApplicationUpdateThread applicationUpdateThread)
        {
            this.activityView = activityView;
            this.scheduleView = scheduleView;
            this.applicationUpdateThread = applicationUpdateThread;
            SyncManager.instance = this;
        }

        /// <summary>
        /// Static hook for callers that hold no reference. Before any SyncManager has been
        /// constructed it only logs and returns. It returns at once in any case, because
        /// PerformApplicationSync is async void.
        /// </summary>
        public static void OnApplicationSync() 
        {
            if(instance == null)
            {
                Console.WriteLine("SyncManager - >> ERROR << - OnApplicationSync called while instance is null");
                return;
            }
            instance.PerformApplicationSync();
        }

        /// <summary>
        /// async void, so an exception from the awaited calls is caught and logged here, and
        /// currentlySyncing is cleared after it too.
        /// </summary>
        async void PerformApplicationSync() 
        {
            
            try
            {
                // Watch sync starts before the login check, so it runs even when the user is
                // logged out, and a failure here does not stop the rest of the sync.
                Phone.Instance.WatchSyncManager.ActivateWatchSync();
            } catch(Exception e)
            {
                Console.WriteLine("SyncManager - Activiate Watch Sync failed with exception " + e);
            }
            if (!Phone.Instance.ApplicationStateManager.LoggedIn)
            {
                Console.WriteLine("SyncManager - >> ERROR << - OnApplicationSync called while user is not logged in. Aborting application sync");
                return;
            }

            // This refresh runs on every call, including one that then returns because a sync is
            // already in progress.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                applicationUpdateThread.RefreshActivies();
            });
            // The flag is checked and set before the first await, so a call that arrives while an
            // earlier sync is waiting on the network returns here instead of running the steps
            // twice.
            if (currentlySyncing)
            {
                return;
            }
            currentlySyncing = true;

            // The steps run strictly in order, and an exception in any of them skips all the later
            // ones.
            try
            {
                await Phone.Instance.WebApiManager.UpdateDaltavioSchedule(30);
                applicationUpdateThread.ReloadScheduleView();
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    applicationUpdateThread.RefreshActivies();
                });
            
                await Phone.Instance.WebApiManager.GetQuestions(30);
                // Again once the questions are in, so a new question gets its alarm and notification.
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    applicationUpdateThread.RefreshActivies();
                });
                await Phone.Instance.WebApiManager.GetMissingImages(30);
                
                await Phone.Instance.PushNotificationManager.RegisterForPushNotification();
                await Phone.Instance.WebApiManager.TransferQuestionsToBackend(10);
                Phone.Instance.WatchSyncManager.TransferAllToWatch();
            }
            catch (Exception e)
            {
                Console.WriteLine("SyncManager - Application sync failed with exception " + e);
            }
            currentlySyncing = false;
        }
    }
}
