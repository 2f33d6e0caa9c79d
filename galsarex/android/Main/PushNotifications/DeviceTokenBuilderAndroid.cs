/*
 * Gets a push registration token from Google Play services and handles incoming push messages.
 * BuildDeviceToken checks that Play services are usable, then fetches the token on a background
 * task while holding a static lock. It saves the token through the phone repository, restarts
 * registration with the push notification manager, and subscribes the token to a global topic.
 * PushNotificationReceiverAndroid parses each message into a profile id and a sync id, and drops
 * it if the profile is not the current one. It then either schedules a job (API 21 and up) or runs
 * the sync directly on a background task.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using common.WebSync;
using Android.Gms.Common;
using Android.Gms.Iid;
using Android.Gms.Gcm;
using Android.Gms.Common.Apis;
using common.Core;
using galsarex.Core;
using common.Storage;
using System.Security.AccessControl;
using galsarex.android.Main.BackgroundJob;

namespace galsarex.android.Main.PushNotifications
{
    class DeviceTokenBuilderAndroid : common.WebSync.PushNotificationManager.DeviceTokenBuilder
    {
        /// <summary>
        /// Created on first call and then reused; InstanceIDListenerAndroid reaches the same object
        /// through Instance().
        /// </summary>
        private static DeviceTokenBuilderAndroid instance;

        /// <summary>
        /// Static so that every BuildDeviceToken run shares it: overlapping runs fetch, save,
        /// register and subscribe one after another, not interleaved.
        /// </summary>
        private static readonly object locker = new object();

        public static DeviceTokenBuilderAndroid Instance()
        {
            if (instance == null)
            {
                instance = new DeviceTokenBuilderAndroid();
            }
            return instance;
        }

        /// <summary>
        /// Returns at once; the token work runs on the thread pool, and its errors are only logged
        /// inside OnHandleIntent, never passed back to the caller.
        /// </summary>
        public override void BuildDeviceToken()
        {
            if (IsPlayServicesAvailable())
            {
                Task.Run(() => OnHandleIntent());
                return;
            }

            System.Console.WriteLine("DeviceTokenBuilderAndroid - Failed to build device token. Play services are not avaiable");
        }


        /// <summary>
        /// The steps run in order under the lock, and any exception stops the rest, so a failure in
        /// Subscribe still leaves the token saved and registration started.
        /// </summary>
        protected void OnHandleIntent()
        {
            try
            {

                Log.Info("RegistrationIntentService", "Calling InstanceID.GetToken");

                lock (locker)
                {
                    // Initially this call goes out to the network to retrieve the token, subsequent calls are local.
                    InstanceID instanceID = InstanceID.GetInstance(Android.App.Application.Context);
                    // The first call goes to the network and blocks, which is why BuildDeviceToken
                    // runs this method through Task.Run.
                    string token = instanceID.GetToken("YOUR_GCM_SENDER_ID", Android.Gms.Gcm.GoogleCloudMessaging.InstanceIdScope, null);

                    Log.Info("DeviceTokenBuilderAndroid", "GCM Registration Token has been updated");
                    Phone.Instance.Repository.SaveDeviceToken(token);
                    SendRegistrationToAppServer(token);
                    Subscribe(token);
                }
            }
            catch (System.Exception ex)
            {
                Log.Debug("DeviceTokenBuilderAndroid", "Failed to get a registration token with exception " + ex);
            }
        }

        /// <summary>
        /// Starts a separate task that is not awaited: it clears RegisteredForPushNotifications and
        /// then awaits RegisterForPushNotification, and OnHandleIntent's catch does not see
        /// exceptions thrown there.
        /// </summary>
        private void SendRegistrationToAppServer(string token)
        {
            Task.Run(async () =>
            {
                Phone.Instance.PushNotificationManager.RegisteredForPushNotifications = false;
                await Phone.Instance.PushNotificationManager.RegisterForPushNotification();
            });
        }

        void Subscribe(string token)
        {
            GcmPubSub pubSub = GcmPubSub.GetInstance(Android.App.Application.Context);
            // Subscribes the token to the "/topics/global" topic; if this throws, OnHandleIntent
            // catches it.
            pubSub.Subscribe(token, "/topics/global", null);
        }

        /// <summary>
        /// Returns false for any result other than Success; a user-resolvable error only gets a
        /// readable log message, and no resolution dialog is shown.
        /// </summary>
        public bool IsPlayServicesAvailable()
        {
            int resultCode = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Android.App.Application.Context);
            if (resultCode != ConnectionResult.Success)
            {
                if (GoogleApiAvailability.Instance.IsUserResolvableError(resultCode))
                {
                    System.Console.WriteLine("DeviceTokenBuilderAndroid - Failed to build device token with error code " + GoogleApiAvailability.Instance.GetErrorString(resultCode));
                }
                else
                {
                    System.Console.WriteLine("DeviceTokenBuilderAndroid - Failed to build device token with unknown error code");
                }
                return false;
            }

            System.Console.WriteLine("DeviceTokenBuilderAndroid - Google play services are avaiable");
            return true;
        }
    }

    [Service(Exported = false), IntentFilter(new[] { "com.google.android.c2dm.intent.RECEIVE" })]
    public class PushNotificationReceiverAndroid : GcmListenerService
    {
        // EnsureSetup runs before anything reads Phone.Instance, because this service can be
        // started by an incoming message.
        public override void OnMessageReceived(string from, Bundle data)
        {
            Console.WriteLine("PushNotificationReceiverAndroid - Received push notification at " + DateTime.Now);

            AndroidSetup.EnsureSetup(Android.App.Application.Context);

            string pushMessage, encapsulatingProfileId, syncId;
            // The message must look like body_profileId_syncId; for example "sync_42_abc" gives
            // profile "42" and sync "abc". A missing message or fewer than three parts throws and
            // is caught, and parts after the third are ignored.
            try
            {
                pushMessage = data.GetString("message");
                string body = pushMessage.Split('_')[0];
                encapsulatingProfileId = pushMessage.Split('_')[1];
                syncId = pushMessage.Split('_')[2];
            }
            catch
            {
                System.Console.WriteLine("PushNotificationReceiverAndroid - >> ERROR << - Push notification did not contain the expected data format");
                return;
            }

            // Messages addressed to a profile other than the current one are dropped without any
            // sync.
            if (!encapsulatingProfileId.Equals(Phone.Instance.ProfileManager.GetCurrentProfileId()))
            {
                System.Console.WriteLine("PushNotificationReceiverAndroid - OnPushNotificationReceived called, but profile id does not mactch current profile id. Aborted");
                return;
            }

            // API is >= android 5.0, so the jobscheduler can be used for handling this background Task in a better, more reliable way
            int apiLevel = int.Parse(Android.OS.Build.VERSION.Sdk);
            if (apiLevel < 21)
            {
                // Not awaited, so the service method returns while the sync continues on the
                // thread pool.
                Task.Run(async () => await OnPushNotificationReceivedWithoutJobservice(encapsulatingProfileId, syncId));
                return;
            }

            // The ids go to the job in a PersistableBundle under the keys "profileId" and
            // "syncId", the names the job must use to read them back.
            PersistableBundle bundle = new PersistableBundle();
            bundle.PutString("profileId", encapsulatingProfileId);
            bundle.PutString("syncId", syncId);

            // Every push uses the same job id, and scheduling a job whose id matches a pending one
            // replaces it, so two quick pushes can leave only the second pair of ids.
            var  builder = JobSchedulerHelper.CreateJobBuilderUsingJobId<OnPushNotificationJob>(JobSchedulerHelper.OnPushNotificationJobId);
            // A latency and deadline of 1 ms make the job run almost at once while still going
            // through the scheduler.
            builder.SetMinimumLatency(1);
            builder.SetOverrideDeadline(1);
            builder.SetExtras(bundle);

            Android.App.Job.JobInfo jobInfo = builder.Build();

            Android.App.Job.JobScheduler jobScheduler = (Android.App.Job.JobScheduler)GetSystemService(Context.JobSchedulerService);
            // JobScheduler.Schedule returns 1 on success and 0 on failure; the result is only
            // logged.
            int result = jobScheduler.Schedule(jobInfo);
            System.Console.WriteLine("PushNotificationReceiverAndroid - Scheduled push notification job with result " + result);
        }

        // In the foreground, the sync is queued on the main thread without waiting, so
        // TransferAllToWatch can start before it finishes. In the background, the handler is
        // awaited (with 20 passed to it) before the transfer.
        public async Task OnPushNotificationReceivedWithoutJobservice(string profileId, string syncId)
        {
            bool appOpen = Phone.Instance.ApplicationStateManager.ApplicationInForeground;
            if (appOpen)
            {
                Console.WriteLine("PushNotificationReceiverAndroid - Application in foreground");

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                    SyncManager.OnApplicationSync();
                });

                Phone.Instance.WatchSyncManager.TransferAllToWatch();
            }
            else
            {
                Console.WriteLine("PushNotificationReceiverAndroid - Application in background");

                await Phone.Instance.PushNotificationManager.OnPushNotificationReceivedInBackground(profileId, syncId, 20);

                Phone.Instance.WatchSyncManager.TransferAllToWatch();
            }
        }
    }
}
