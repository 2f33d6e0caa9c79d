/*
 * Runs a timed background sync as an Android JobService, then sets up notifications and marks the
 * user interface for an update on the next foreground. The work runs on a Task so OnStartJob can
 * return at once. A static flag makes a second start end early while one is active, and each path
 * ends with JobFinished.
 */
using System;
using Android.App;
using Android.App.Job;
using System.Threading.Tasks;
using Android.Content;
using Java.Lang;
using galsarex.Core;
using common.Core;

namespace galsarex.android.Main.BackgroundJob
{
    [Service(Name="com.xamarin.samples.downloadscheduler.OnBackgroundUpdateJob",
         Permission="android.permission.BIND_JOB_SERVICE")]
    public class OnBackgroundUpdateJob : JobService
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process. It is set before the sync and
        /// cleared after it, whether the sync finished or threw.
        /// </summary>
        public static bool UpdateInProgress = false;
        /// <summary>
        /// Read only for logging here.
        /// </summary>
        public static int UpdateCount = 0;

        public override bool OnStartJob(JobParameters jobParams)
        {
            DateTime start = DateTime.Now;
            Console.WriteLine("OnBackgroundUpdateJob - OnStartJob called at " + start + ". Update count is " + OnBackgroundUpdateJob.UpdateCount);

            // Perform activation here, needed on devices where Xamarin Forms has not been started
            AndroidSetup.EnsureSetup(Android.App.Application.Context);

            Task.Run(async () => {
                if (OnBackgroundUpdateJob.UpdateInProgress)
                {
                    Console.WriteLine("OnBackgroundUpdateJob - Aborting background update as another is already in the progress");
                    // Passing false tells the scheduler not to reschedule this skipped run.
                    JobFinished(jobParams, false);
                    return;
                }
                OnBackgroundUpdateJob.UpdateInProgress = true;
                try
                {
                    await OnBackgroundUpdate();
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("OnBackgroundUpdateJob - Background update failed with exception " + e);
                }
                OnBackgroundUpdateJob.UpdateInProgress = false;
                Console.WriteLine("OnBackgroundUpdateJob - Finished on background update. Duration was " + (DateTime.Now - start).TotalSeconds + " seconds");
                JobFinished(jobParams, false);
            });
            
            // Returning true tells Android the job is still running on the task, so it stays alive
            // until JobFinished is called.
            return true;
        }

        public override bool OnStopJob(JobParameters jobParams)
        {
            Console.WriteLine("OnBackgroundUpdateJob - OnStopJob called at " + DateTime.Now + ". Update count is " + OnBackgroundUpdateJob.UpdateCount);
            // Returning false means a job stopped by the system is not rescheduled.
            return false;
        }

        public async Task OnBackgroundUpdate() 
        {
            // Notifications are set up only after the sync has completed, and the flag makes the
            // user interface update when the app next enters the foreground.
            await Phone.Instance.WebApiManager.PerformCompleteTimedBackgroundSync(20);
            Phone.Instance.NotificationManager.SetupNotifications();
            Phone.Instance.ApplicationStateManager.UpdateUserInterfaceOnEnterForeground = true;
        }
    }
}
