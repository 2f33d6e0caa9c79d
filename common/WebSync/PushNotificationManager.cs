/*
 * Handles the server side of push: registering this device's push token, reporting that a sync
 * finished, and reacting to a push received in the background. The background path is ordered:
 * confirm the push against a time budget, run a timed full sync with what time remains, then
 * rebuild the local notifications. Registration needs a stored device token and access token; a
 * missing device token asks the platform DeviceTokenBuilder to produce one. The single instance
 * keeps its registration flag for the life of the process.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync
{
    class PushNotificationManager
    {
        /// <summary>
        /// Set only after the server answers 200 to the registration; once true, later registration
        /// calls return at once.
        /// </summary>
        public bool RegisteredForPushNotifications;
        static PushNotificationManager instance;
        CurrentDevice device;

        PushNotificationManager(CurrentDevice independentDevice)
        {
            instance = this;
            device = independentDevice;
        }

        public static PushNotificationManager Instance(CurrentDevice independentDevice)
        {
            if (instance == null)
            {
                instance = new PushNotificationManager(independentDevice);
            }
            return instance;
        }

        public async Task RegisterForPushNotification()
        {
            if (RegisteredForPushNotifications)
                return;
            if (!device.NetworkStatusManager.ConnectedToInternet())
                return;


            // Android and WearOS map to destination 0 and iPhone to 1; any other type, such as
            // AppleWatch, returns without registering.
            int pushDestination;
            if (device.type == CurrentDevice.Type.Android || device.type == CurrentDevice.Type.WearOS)
            {
                pushDestination = 0;
            }
            else if (device.type == CurrentDevice.Type.iPhone)
            {
                pushDestination = 1;
            }
            else
            {
                return;
            }

            string deviceToken = device.Repository.LoadDeviceToken();
            // Without a device token the method asks the builder for one and returns; nothing here
            // retries, so registration must be called again once the token is stored.
            if (string.IsNullOrEmpty(deviceToken))
            {
                Console.WriteLine("PushNotificationManager - Failed to register as device token is null");


                if(device.DeviceTokenBuilder != null)
                    device.DeviceTokenBuilder.BuildDeviceToken();
                

                return;
            }

            string accessToken = device.Repository.LoadAccessToken();
            // Stops before a request goes out without an Authorization header, which
            // CustomHttpClient would otherwise silently omit.
            if (string.IsNullOrEmpty(accessToken))
            {
                Console.WriteLine("PushNotificationManager - No access token is stored. Registering for push notifications is aborted");
                return;
            }

            try
            {
                HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(
                    device,
                    "/api/v2/push",
                    new
                    {
                        deviceToken = deviceToken,
                        pushDestination = pushDestination
                    });

                // On a non-200 the flag stays false, so the next call tries to register again.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Console.WriteLine("PushNotificationManager - Unable register for push notifications: " + await response.Content.ReadAsStringAsync());
                }
                else
                {
                    Console.WriteLine("PushNotificationManager - Successfully registered for push notifications " + await response.Content.ReadAsStringAsync());
                    RegisteredForPushNotifications = true;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("PushNotificationManager - Failed to register for push notifications with exception " + e);
            }
        }

        /// <summary>
        /// Guid.Parse throws on a null or malformed profile or sync id before the network check
        /// runs. The parsed values only validate the ids; the original strings are what get sent,
        /// and deviceType is always "wear".
        /// </summary>
        public async Task SyncFromWatchComplete(string errorStatus)
        {
            Console.WriteLine("WebPortalHandler - Sending acknolwedge to portal, that the watch retrieved the schedule");
            string profileId = device.ProfileManager.GetCurrentProfileId();
            string syncId = device.ProfileManager.GetSyncIdForCurrentProfile();
            var profileGuid = Guid.Parse(profileId);
            var syncGuid = Guid.Parse(syncId);

            if (!device.NetworkStatusManager.ConnectedToInternet())
            {
                return;
            }

            HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(
                device,
                "/api/profiles/" + profileId + "/synccomplete",
                new
                {
                    syncId = syncId,
                    retrievedData = errorStatus,
                    deviceType = "wear"
                });
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                Console.WriteLine("Error sending sync watch complete: " + await response.Content.ReadAsStringAsync());
            }
        }

        /// <summary>
        /// Same endpoint as the watch variant, with ids already typed as Guid and deviceType fixed
        /// to "phone". Exceptions from the post are not caught here.
        /// </summary>
        public async Task PushNotificationWebSyncComplete(Guid profileId,Guid syncId, string errorStatus)
        {
            if(!device.NetworkStatusManager.ConnectedToInternet())
            {
                return;
            }

            HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(
                device,
                "/api/profiles/" + profileId + "/synccomplete",
                new
                {
                    syncId = syncId,
                    retrievedData = errorStatus,
                    deviceType = "phone"
                });
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                Console.WriteLine("WebPortalHandler - Successfully sending web sync complete: " + await response.Content.ReadAsStringAsync());
            }
            else
            {
                Console.WriteLine("WebPortalHandler - Error sending web sync complete: " + await response.Content.ReadAsStringAsync());
            }
        }


        /// <summary>
        /// A push for any profile other than the current one is ignored.
        /// </summary>
        public async Task OnPushNotificationReceivedInBackground(string profileId, string syncId, double timeoutSeconds)
        {
            if (!profileId.Equals(device.ProfileManager.GetCurrentProfileId()))
            {
                Console.WriteLine("PushNotificaitonManager - OnPushNotificationReceived called, but profile id does not mactch current profile id. Aborted");
                return;
            }
            // One deadline covers both steps: with timeoutSeconds 20 and an acknowledgement that
            // takes 4 s, about 16 s are left for the sync.
            var deadLine = DateTime.Now.AddSeconds(timeoutSeconds);

            double timeLeft = (deadLine- DateTime.Now).TotalSeconds;
            // The acknowledgement's result is ignored; a failed acknowledgement still goes on to
            // the sync.
            await AcknowledgePushRecevied(profileId, syncId, timeLeft);

            timeLeft = (deadLine -  DateTime.Now).TotalSeconds;
            if (timeLeft < 0)
            {
                Console.WriteLine("PushNotificaitonManager - OnPushNotificationReceived called, but time has run out. Aborted");
                return;
            }

            await device.WebApiManager.PerformCompleteTimedBackgroundSync(timeLeft);

            // Runs only after the sync has finished, so notifications are built from the freshly
            // synced data.
            device.NotificationManager.SetupNotifications();
        }

        /// <summary>
        /// Sends retrievedData as the literal text "null" and deviceType as the enum name, e.g.
        /// "iPhone". The budget in seconds becomes milliseconds (2.5 becomes 2500). A zero or
        /// negative budget makes HttpClient's Timeout setter throw, which the catch turns into
        /// false.
        /// </summary>
        public async Task<bool> AcknowledgePushRecevied(string profileId, string syncId, double secondsLeft)
        {
            try
            {
                HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(
                    device,
                    "/api/profiles/" + profileId + "/synccomplete",
                    new
                    {
                        syncId = syncId,
                        retrievedData = "null",
                        deviceType = device.type.ToString()
                    }, null, secondsLeft * 1000);
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    Console.WriteLine("PushNotificationManager - Failed to aknowledge push recieval with status code " + response.StatusCode);
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("PushNotificationManager - Failed to aknowledge push recieval with exception " + e);
                return false;
            }
        }

        /// <summary>
        /// Platform hook, supplied through CurrentDevice.DeviceTokenBuilder, that
        /// RegisterForPushNotification calls when no device token is stored.
        /// </summary>
        public abstract class DeviceTokenBuilder
        {
            public abstract void BuildDeviceToken();
        }
    }
}
