/*
 * Handles the background-update broadcast by running one sync pass at a time on a worker thread.
 * OnReceive ensures platform setup, skips the broadcast if an update is still running, and
 * otherwise starts OnBackgroundUpdate through Task.Run. The static UpdateInProgress flag is
 * cleared when that task finishes, whether it succeeded or threw.
 */
using Android.App;
using Android.Content;
using System;
using System.Threading.Tasks;

namespace galsarex.android
{
    [BroadcastReceiver]
    [IntentFilter(new[] { "galsarex.android.backgroundupdate.intent.id" })]
    public class BackgroundUpdateReceiver : BroadcastReceiver
    {
        public static bool UpdateInProgress = false;
        // Counts started updates and is used only in the log line.
        public static int UpdateCount = 0;

        public override void OnReceive(Context context, Intent intent)
        {
            DateTime start = DateTime.Now;

            Console.WriteLine("BackgroundUpdateReceiver - Update started at " + start + ". Update count is " + UpdateCount);

            // Runs before anything else so the Phone managers used by OnBackgroundUpdate exist
            // even when the receiver runs without MainActivity having been created.
            AndroidSetup.EnsureSetup(global::Android.App.Application.Context);

            // Checked and set here on the main thread, where every registered receiver gets the
            // broadcast in turn, so only one of them starts the update.
            if (UpdateInProgress)
            {
                Console.WriteLine("BackgroundUpdateReceiver - Aborting background update as another is already in the progress");

                return;
            }

            UpdateCount++;

            UpdateInProgress = true;

            Task.Run(async () =>
            {
                try
                {
                    await OnBackgroundUpdate();
                }
                catch (Exception e)
                {
                    Console.WriteLine("BackgroundUpdateReceiver - Background update failed with exception " + e);
                }

                UpdateInProgress = false;

                Console.WriteLine("BackgroundUpdateReceiver - Finished on background update. Duration was " + (DateTime.Now - start).TotalSeconds + " seconds");
            });
        }

        // Syncs first, then sets up notifications and the next background update again, and
        // finally asks the UI to refresh on the next return to the foreground.
        public async Task OnBackgroundUpdate()
        {
            await Phone.Instance.WebApiManager.PerformCompleteTimedBackgroundSync(20);
            Phone.Instance.NotificationManager.SetupNotifications();
            Phone.Instance.BackgroundUpdateManager.SetupBackgroundUpdates();
            Phone.Instance.ApplicationStateManager.UpdateUserInterfaceOnEnterForeground = true;
        }
    }
}
