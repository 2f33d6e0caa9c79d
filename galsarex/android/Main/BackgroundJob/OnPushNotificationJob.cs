/*
 * Handles a push notification whose extras carry profileId and syncId, as an Android JobService.
 * It uses the same pattern as OnBackgroundUpdateJob: the work runs on a Task, a static flag drops
 * overlapping runs, and JobFinished closes every path. Its flag is separate from that job's, so a
 * push job and a background update can run at the same time. How the push is handled depends on
 * whether the app is in the foreground.
 */
using System;
using Android.App;
using Android.App.Job;
using System.Threading.Tasks;
using Android.OS;
using Java.Lang;

namespace galsarex.android.Main.BackgroundJob
{
    [Service(Name="com.xamarin.samples.downloadscheduler.DownloadJob",
         Permission="android.permission.BIND_JOB_SERVICE")]
    public class OnPushNotificationJob : JobService
    {
        public static bool UpdateInProgress = false;

        public override bool OnStartJob(JobParameters jobParams)
        {
            AndroidSetup.EnsureSetup(Android.App.Application.Context);

            Task.Run(async () => {
                // GetString returns null for a missing extra. The ids are read before the
                // in-progress check and passed on unchanged.
                string profileId = jobParams.Extras.GetString("profileId");
                string syncId = jobParams.Extras.GetString("syncId");

                // A push that arrives while another is being handled is finished without
                // rescheduling, not queued.
                if(UpdateInProgress) {
                    Console.WriteLine("OnPushNOtificationJob - Aborting push notification as another one is already in progress");
                    JobFinished(jobParams, false);
                    return;
                }
                UpdateInProgress = true;
                try
                {
                    await OnPushNotificationReceived(profileId, syncId);
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("OnPushNOtificationJob - Push notification failed with exception " + e);
                }
                UpdateInProgress = false;
                JobFinished(jobParams, false); 
            });
            // Returning true keeps the job alive until JobFinished is called on the task.
            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            // Returning false means a stopped job is not rescheduled.
            return false;
        }

        public async Task OnPushNotificationReceived(string profileId, string syncId)
        {
            // In the foreground, profileId and syncId are not used, and only the background path
            // passes them on.
            if (Phone.Instance.ApplicationStateManager.ApplicationInForeground)
            {
                Console.WriteLine("PushNotificationReceiverAndroid - Application in foreground");

                // Update the data in the foreground if the app is in foreground
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    // BeginInvokeOnMainThread only queues this sync, so the watch transfer below
                    // does not wait for it to run.
                    galsarex.Core.SyncManager.OnApplicationSync();
                });

                // Transfer data to watch
                Phone.Instance.WatchSyncManager.TransferAllToWatch();

            }
            else
            {
                Console.WriteLine("PushNotificationReceiverAndroid - Application in background");

                // Only update DB if app is not in foreground
                await Phone.Instance.PushNotificationManager.OnPushNotificationReceivedInBackground(profileId, syncId, 20);

                // Transfer data to watch
                Phone.Instance.WatchSyncManager.TransferAllToWatch();
            }
        }
    }
}
