/*
 * Fetches the current profile's activities from the searchinclusive endpoint with an access-token
 * POST, in two ways. UpdateDaltavioSchedule asks for one day either side of now and, through
 * OnScheduleReceive, stores the parsed result in the device's schedule and repository. GetSchedule
 * and GetScheduleJson fetch a window chosen by the caller and only return it. When the response
 * body reports an invalid access token, both paths log in again with the local refresh token and
 * call themselves again only if that login succeeded and stored a different token. Failures are
 * logged and reported as false or null rather than thrown.
 */
using System;
using System.Threading.Tasks;
using common.Core;
using System.Net.Http;
using System.Collections.Generic;
using common.Tools;
using Timer = System.Threading.Timer;

namespace common.WebSync.ApiCalls
{
    class HttpSchedule
    {
        private readonly WebApiManager apiManager;
        private readonly CurrentDevice device;

        public HttpSchedule(CurrentDevice device, WebApiManager apiManager)
        {
            this.apiManager = apiManager;
            this.device = device;
        }

        /// <summary>
        /// Guards UpdateDaltavioSchedule against overlapping calls. It is a plain field, so it only
        /// holds off calls that arrive while an earlier one is awaiting.
        /// </summary>
        private bool currentlyUpdatingSchedule = false;
        /// <summary>
        /// This counter only feeds the log line. It counts calls that got past the guard and the
        /// profile check.
        /// </summary>
        private int updateScheduleCallCount = 1;
        //Update schedule.
        public async Task<bool> UpdateDaltavioSchedule(double timeoutSeconds, Guid? sessionId = null)
        {
            if (currentlyUpdatingSchedule)
            {
                Console.WriteLine("HttpSchedule - Update Daltavio Schedule called, but currently updating. Aborting");
                // Returns true, so a caller sees an overlapping call as success even though this
                // call fetched nothing.
                return true;
            }

            apiManager.AttemptRefreshAccessToken();
            var profileId = device.ProfileManager.GetCurrentProfileId();
            // With no current profile, nothing is sent and the call reports false.
            if (profileId == null)
            {
                Console.WriteLine("No current profile in ProfileManager - Schedule cannot be retrieved");
                return false;
            }

            string apiPath = "/api/profiles/" + profileId + "/activities/searchinclusive";

            //Get schedule 24 hours before and after current time, to account for different timezones of client and server.
            string startDateTime, endDateTime;
            // Both ends are converted to UTC and formatted with the sortable "s" pattern plus a Z,
            // giving yyyy-MM-ddTHH:mm:ssZ.
            startDateTime = DateTime.Now.AddDays(-1).ToUniversalTime().ToString("s") + "Z";
            endDateTime = DateTime.Now.AddDays(1).ToUniversalTime().ToString("s") + "Z";

            // The post-increment logs the current count and then advances it, so the first call
            // logs 1.
            Console.WriteLine("HttpSchedule - Update Daltavio Schedule called with call count " + updateScheduleCallCount++);

            var start = DateTime.Now;
            try
            {
                // The flag is set only after the early returns, and every exit path below clears
                // it so that later calls are not blocked.
                currentlyUpdatingSchedule = true;
                // timeoutSeconds is converted to milliseconds for CustomHttpClient, and a timeout
                // is handled as the TaskCanceledException caught below.
                HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(device, apiPath, 
                    new Dictionary<string, string>()
                    {
                        { "startDate", startDateTime },
                        { "endDate", endDateTime }
                    }, sessionId, timeoutSeconds * 1000);

                string responseBody = await response.Content.ReadAsStringAsync();

                // The response body, not the status code, decides whether the token was rejected.
                if (apiManager.InvadLidAccessTokenResponse(responseBody))
                {
                    apiManager.expiredAccessToken = true;
                    // The stored token is compared before and after the login, and a retry happens
                    // only if it changed, so a failed or unchanged refresh does not recurse again.
                    string oldAccessToken = device.Repository.LoadAccessToken();
                    bool success = await device.AuthenticationManager.AttemptLoginWithLocalRefreshToken();
                    string newAccessToken = device.Repository.LoadAccessToken();
                    apiManager.expiredAccessToken = !success;
                    if (success && !oldAccessToken.Equals(newAccessToken))
                    {
                        // The flag must be cleared before recursing, or the nested call would hit
                        // the guard and return true without fetching. The retry passes no
                        // sessionId, so it sends null.
                        currentlyUpdatingSchedule = false;
                        return await UpdateDaltavioSchedule(timeoutSeconds);
                    }
                }

                // This line is also reached when the token was rejected and no new one was
                // obtained; OnScheduleReceive then drops that body unless it is a JSON array.
                OnScheduleReceive(responseBody);
                currentlyUpdatingSchedule = false;
                // Returns true even when OnScheduleReceive rejected the body and stored nothing.
                return true;
            }
            catch (TaskCanceledException)
            {
                TimeSpan duration = DateTime.Now - start;
                currentlyUpdatingSchedule = false;
                Console.WriteLine("HttpSchedule - Time out exception when loading schedule. Get schedule is aborted. Duration was " + duration.TotalSeconds + "seconds and timeout was set to " + timeoutSeconds);
                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpSchedule - Exception when loading schedule. " + e);
                currentlyUpdatingSchedule = false;
                return false;
            }
            
        }

        /// <summary>
        /// Checks the body before replacing anything: it must be non-empty and must start with [
        /// and end with ]. A parsed result is then written first to the in-memory DaltavioSchedule
        /// and then to the repository.
        /// </summary>
        private void OnScheduleReceive(string jsonSchedule)
        {
            string extra = "";
            // extra marks the logged preview as cut off when the body is longer than the 150
            // characters shown.
            if (jsonSchedule.Length > 150)
            {
                extra = "...";
            }
            if (jsonSchedule == null)
            {
                Console.WriteLine("HttpSchedule - ERROR - Received schedule was null ! ");
                return;
            }
            if (jsonSchedule.Equals(""))
            {
                Console.WriteLine("HttpSchedule - ERROR - Received schedule was an empty string ! ");
                return;
            }
            if (!jsonSchedule.StartsWith("[") || !jsonSchedule.EndsWith("]"))
            {
                Console.WriteLine("HttpSchedule - ERROR - Received schedule not start with a [ and end with a ] ! Fully received schedule was \n" + jsonSchedule);
                return;
            }

            Console.WriteLine("HttpSchedule - Received schedule was '" + RandomTools.Truncate(jsonSchedule, 150) + extra + "'");

            List<DaltavioActivity> schedule = JsonConverter.WebJsonToSchedule(jsonSchedule);

            // A non-empty parse result always replaces the stored schedule, but an empty one does
            // so only for the exact text []; for example, "[ ]" parses to zero activities and is
            // ignored.
            if (schedule.Count == 0 && !jsonSchedule.Equals("[]"))
            {
                return;
            }

            device.DaltavioSchedule.SetSchedule(schedule);
            device.Repository.SaveSchedule(schedule);
        }

        /// <summary>
        /// Both a failed request, which gives null, and a missing profile, which gives an empty
        /// string, become null here.
        /// </summary>
        public async Task<List<DaltavioActivity>> GetSchedule(DateTime start, DateTime end, int timeoutSeconds)
        {
            string scheduleAsJson = await GetScheduleJson(start, end, timeoutSeconds);
            if (scheduleAsJson == null)
            {
                Console.WriteLine("HttpSchedule - ERROR - GetSchedule failed because string returned was null!");
                return null;
            }
            if (scheduleAsJson == "")
            {
                Console.WriteLine("HttpSchedule - ERROR - GetSchedule failed because string returned was an empty string!");
                return null;
            }

            return JsonConverter.WebJsonToSchedule(scheduleAsJson);
        }

        private int getScheduleCallCount = 1;
        public async Task<string> GetScheduleJson(DateTime start, DateTime end, int timeoutSeconds)
        {
            apiManager.AttemptRefreshAccessToken();
            var profileId = device.ProfileManager.GetCurrentProfileId();
            if (profileId == null)
            {
                Console.WriteLine("No current profile in ProfileManager - Schedule cannot be retrieved");
                // A missing profile returns an empty string rather than null; GetSchedule uses the
                // difference only for its log message.
                return "";
            }

            string apiPath = "/api/profiles/" + profileId + "/activities/searchinclusive";

            // Unlike UpdateDaltavioSchedule, the window here is the caller's, converted to UTC with
            // a "Z" suffix.
            string startDateTime = start.ToUniversalTime().ToString("s") + "Z";
            string endDateTime = end.ToUniversalTime().ToString("s") + "Z";

            // Only start.Date, the date part of the window's start, is logged.
            Console.WriteLine("HttpSchedule - Get Daltavio Schedule called with call count " + getScheduleCallCount++ + " with start date " + start.Date);
            var requestStart = DateTime.Now;
            try
            {
                HttpResponseMessage response = await CustomHttpClient.PostAsyncWithAccessToken(device, apiPath,
                    new Dictionary<string, string>()
                    {
                        { "startDate", startDateTime },
                        { "endDate", endDateTime }
                    }, null, timeoutSeconds * 1000);

                string responseBody = await response.Content.ReadAsStringAsync();

                if (apiManager.InvadLidAccessTokenResponse(responseBody))
                {
                    apiManager.expiredAccessToken = true;
                    string oldAccessToken = device.Repository.LoadAccessToken();
                    bool success = await device.AuthenticationManager.AttemptLoginWithLocalRefreshToken();
                    string newAccessToken = device.Repository.LoadAccessToken();
                    apiManager.expiredAccessToken = !success;
                    if (success && !oldAccessToken.Equals(newAccessToken))
                    {
                        // The retry reuses the caller's window and timeout. There is no
                        // in-progress flag on this path, so overlapping calls each send their own
                        // request.
                        string returnMessage = await GetScheduleJson(start, end, timeoutSeconds);
                        return returnMessage;
                    }
                }

                // The body is returned as it is, including a token error when the login failed or
                // gave back the same token.
                return responseBody;
            }
            catch (TaskCanceledException)
            {
                TimeSpan duration = DateTime.Now - requestStart;
                Console.WriteLine("HttpSchedule - Time out exception when loading schedule. Get schedule is aborted. Duration was " + duration.TotalSeconds + "seconds and timeout was set to " + timeoutSeconds);
                // Null marks a failed request, as distinct from the empty string returned for a
                // missing profile.
                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpSchedule - Exception when loading schedule. " + e);
                return null;
            }
        }
    }
}
