/*
 * Loads the profile list and the current profile's settings from the backend with authorized GET
 * requests, handing each parsed result to the device's ProfileManager. Both calls turn the
 * caller's timeout in seconds into milliseconds and return false instead of throwing. A cancelled
 * request is logged as a timeout with its elapsed time.
 */
using common.Core;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync.ApiCalls {
    class HttpProfiles {

        private readonly WebApiManager apiManager;
        private readonly CurrentDevice device;

        public HttpProfiles(CurrentDevice device, WebApiManager apiManager) {
            this.apiManager = apiManager;
            this.device = device;
        }

        public async Task<bool> GetProfiles(int timeoutSeconds) {
            string api = "/api/profileAccess";

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, api);

            string responseBody = string.Empty;
            DateTime start = DateTime.Now;
            try {

                // timeoutSeconds is passed on as milliseconds, so 20 becomes 20000, and the
                // response body is used whatever its status code.
                var response = await CustomHttpClient.SendAsync(httpRequest, device, null, timeoutSeconds * 1000);

                responseBody = await response.Content.ReadAsStringAsync();

                // When the server lists no profiles, false is returned and the ProfileManager is
                // left as it was.
                if (responseBody.Equals("[]")) {
                    return false;
                }

                device.ProfileManager.UpdateProfileManagerFromSync(responseBody);                

                return true;
            } catch(TaskCanceledException) {
                var span = DateTime.Now - start;
                Console.WriteLine("HttpProfiles - Time out exception when loading profiles. Get profiles is aborted. Duration was " + span.TotalSeconds + "seconds and timeout was set to " + timeoutSeconds);
                return false;
            } catch(Exception e) {
                Console.WriteLine("HttpProfiles - Exception when loading profiles. " + e);
                return false;
            }
        }

        public async Task<bool> UpdateProfileSettings(int timeoutSeconds) {

            // Settings are fetched for whichever profile is current, so the call fails at once
            // when no profile is selected.
            string currentProfileId = device.ProfileManager.GetCurrentProfileId();

            if (currentProfileId == null) {
                Console.Write("HttpProfile - Failed to load profile settings as current profile id is null");
                return false;
            }

            string api = "/api/profiles/" + currentProfileId + "/profilesettings";

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, api);

            string responseBody = string.Empty;

            DateTime start = DateTime.Now;
            try {

                var response = await CustomHttpClient.SendAsync(httpRequest, device, null, timeoutSeconds * 1000);

                responseBody = await response.Content.ReadAsStringAsync();

                Console.WriteLine("HttpProfiles - Update profile settings returned: " + responseBody);
                // An empty body gives false before parsing. Any other text, including an error
                // message, goes to the JSON parser, and a parse failure lands in the general catch
                // below.
                if (responseBody.Equals("")) {
                    return false;
                }

                ProfileSettings profileSettings = JsonConvert.DeserializeObject<ProfileSettings>(responseBody);

                device.ProfileManager.SetCurrentProfileSettings( profileSettings );

                return true;
            } catch (TaskCanceledException) {
                var span = DateTime.Now - start;
                Console.WriteLine("HttpProfiles - Time out exception when loading profile settings. Duration was " + span.TotalSeconds + "seconds and timeout was set to " + timeoutSeconds);
                return false;
            } catch (Exception e) {
                Console.WriteLine("HttpProfiles - Exception when loading profile settings. " + e);
                return false;
            }

        }
    }
}
