/*
 * Gives the rest of the app one shared entry point for backend calls, forwarding each request to
 * one of five helpers for profiles, schedule, images, questions and feedback. Each helper is built
 * with the same device and a reference back to this manager. The manager also recognises the
 * backend's denied-authorization reply and triggers a login with the stored refresh token. It runs
 * two full sync sequences that call the helpers in a fixed order and combine their results into
 * one success flag.
 */
using common.Core;
using common.WebSync.ApiCalls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync
{
    class WebApiManager
    {

        private readonly HttpImages httpImages;
        private readonly HttpProfiles httpProfiles;
        private readonly HttpSchedule httpSchedule;
        private readonly HttpFeedbackItems httpFeedbackItems;
        private readonly HttpQuestions httpQuestions;

        private CurrentDevice device;

        public bool expiredAccessToken = false;

        /// <summary>
        /// This string is matched character for character against a response body, so a body with
        /// different spacing or extra fields is not treated as a denied token.
        /// </summary>
        public readonly string invalidAccessTokenResponse = "{\"Message\":\"Authorization has been denied for this request.\"}";

        /// <summary>
        /// Set in the constructor and reused by Instance, so only the device passed to the first
        /// Instance call is ever used and later arguments are ignored.
        /// </summary>
        private static WebApiManager instance;


        private WebApiManager(CurrentDevice independentDevice)
        {
            instance = this;
            device = independentDevice;
            this.httpFeedbackItems = new HttpFeedbackItems(device, this);
            this.httpImages = new HttpImages(device, this);
            this.httpProfiles = new HttpProfiles(device, this);
            this.httpQuestions = new HttpQuestions(device, this);
            this.httpSchedule = new HttpSchedule(device, this);
        }

        public static WebApiManager Instance(CurrentDevice independentDevice)
        {
            if (instance == null)
            {
                instance = new WebApiManager(independentDevice);
            }
            return instance;
        }

        /// <summary>
        /// Each forwarding method below passes its arguments to the matching helper unchanged and
        /// returns that helper's result.
        /// </summary>
        public async Task<bool> GetProfiles(int timeoutSeconds)
        {
            return await httpProfiles.GetProfiles(timeoutSeconds);
        }

        public async Task<bool> UpdateProfileSettings(int timeoutSeconds)
        {
            return await httpProfiles.UpdateProfileSettings(timeoutSeconds);
        }

        public async Task<bool> UpdateDaltavioSchedule(double timeoutSeconds, Guid? sessionId = null) {
            return await httpSchedule.UpdateDaltavioSchedule(timeoutSeconds, sessionId);
        }

        public async Task<List<DaltavioActivity>> GetSchedule(DateTime start, DateTime end, int timeoutSeconds) {
            return await httpSchedule.GetSchedule(start, end, timeoutSeconds);
        }


        // getIcon code
        public void EnsureDownloadIconQueue() {
            // Starts a background worker for icons already queued when none is running, and does
            // nothing when the queue is empty.
            httpImages.EnsureDownloadQueue();
        }
        public void QueueIconDownload(DaltavioIcon icon) {
            httpImages.QueueIconDownload(icon);
        }

        public async Task<bool> GetMissingImages(double totalTimeoutSeconds)
        {
            return await httpImages.GetMissingImages(totalTimeoutSeconds);
        }

        /// <returns> Returns true if a resource was found. This does not imply that the resource corresponds to an image </returns>
        public async Task<bool> GetImage(string fullUrl, string iconId, double timeoutSeconds = 15)
        {
            return await httpImages.GetImage(fullUrl, iconId, timeoutSeconds);
        }

        public async Task<List<DaltavioIcon>> GetAllProfileIcons()
        {
            return await httpImages.GetAllProfileIcons();
        }

        /// <summary>
        /// Returns before any download finishes, because the helper fetches the icon list and
        /// downloads the icons in a background task.
        /// </summary>
        public void DownloadAllImagesForProfile() {
            httpImages.DownloadAllImagesForProfile();
        }


        // Questions code

        public async Task<bool> GetQuestions(double timeoutSeconds, Guid? sessionId = null) {
            return await httpQuestions.GetQuestions(timeoutSeconds, sessionId);
        }

        // feedback code 
        public async Task TransferFeedbackItemsToBackend() {
            await httpFeedbackItems.TransferFeedbackItemsToBackend();
        }

        // Returns true if all items successfully transferred
        public async Task<bool> TransferQuestionsToBackend(double totalTimeoutSeconds) {
            return await httpQuestions.TransferQuestionsToBackend(totalTimeoutSeconds);
        }

        public bool InvadLidAccessTokenResponse(string responseBody) {
            return responseBody.Equals(invalidAccessTokenResponse);
        }

        public async Task<bool> InvalidAccessTokenUsed(string responseBody) {
            
            // The return value only says the denied reply was seen: true comes back whether or not
            // the refresh-token login then succeeds.
            if (InvadLidAccessTokenResponse(responseBody)) {
                Console.WriteLine("WebApiManager - Http call was responded with " + invalidAccessTokenResponse + ", which indicates an invalid (probably expired) access token. Attempting to use refresh token to retrieve new access token");
                await device.AuthenticationManager.AttemptLoginWithLocalRefreshToken();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs a login only when the flag is set; the flag stays set only if that login failed.
        /// </summary>
        internal async Task AttemptRefreshAccessToken() {
            if (expiredAccessToken) {
                expiredAccessToken = !await device.AuthenticationManager.AttemptLoginWithLocalRefreshToken();
            }
        }

        /// <summary>
        /// Runs four steps one after another with fixed timeouts of 30, 30, 30 and 10 seconds.
        /// Every step is awaited before the results are combined, so a failed step does not stop
        /// the later ones.
        /// </summary>
        public async Task<bool> PerformCompleteSync() {

            var start = DateTime.Now;
            
            // GetMissingImages reads the activities of the device schedule, so it runs after the
            // schedule update.
            var scheduleSuccess = await UpdateDaltavioSchedule(30, null);
            var missingImagesSuccess = await GetMissingImages(30);
            var questionsSuccess = await GetQuestions(30, null);

            // A failed question transfer makes the full sync fail, as answers are then unsent.
            bool transferQuestionsSuccess = await TransferQuestionsToBackend(10);

            var end = DateTime.Now;
            var span = end - start;

            var completeSuccess = scheduleSuccess && missingImagesSuccess && questionsSuccess && transferQuestionsSuccess;

            if (completeSuccess) {
                Console.WriteLine("WebApiManager - Completed full sync in " + span.TotalSeconds + " seconds");
            } else {
                Console.WriteLine("WebApiManager - Failed full sync in " + span.TotalSeconds + " seconds");
            }

            return completeSuccess;

        }

        /// <summary>
        /// Shares one deadline over four steps, and each step gets whatever time is left when it
        /// starts. With 60 s in total and a schedule update taking 20 s, GetQuestions gets about 40
        /// s. Unlike PerformCompleteSync, this method fetches questions before images.
        /// </summary>
        public async Task<bool> PerformCompleteTimedBackgroundSync(double totalTimeoutSeconds) {

            var start = DateTime.Now;
            var deadLine = start.AddSeconds(totalTimeoutSeconds);

            double remainingSeconds = (deadLine - DateTime.Now).TotalSeconds;
            var scheduleSuccess = await UpdateDaltavioSchedule(remainingSeconds);

            remainingSeconds = (deadLine - DateTime.Now).TotalSeconds;
            var questionsSuccess = await GetQuestions(remainingSeconds);

            remainingSeconds = (deadLine - DateTime.Now).TotalSeconds;
            // Once the deadline has passed, remainingSeconds is negative. GetMissingImages then
            // returns false as soon as it meets an icon not stored locally, and
            // TransferQuestionsToBackend returns false before its first pending question.
            var imagesSuccess = await GetMissingImages(remainingSeconds);

            remainingSeconds = (deadLine - DateTime.Now).TotalSeconds;
            var transferQuestionsSuccess = await TransferQuestionsToBackend(remainingSeconds);

            var end = DateTime.Now;
            var span = end - start;

            // As in PerformCompleteSync, a failed question transfer here makes the whole sync
            // fail.
            var fullSyncSuccess = scheduleSuccess && questionsSuccess && imagesSuccess && transferQuestionsSuccess;


            if (fullSyncSuccess) {
                Console.WriteLine("WebApiManager - Completed full timed sync in " + span.TotalSeconds + " seconds with total timeout " + totalTimeoutSeconds );
            } else {
                Console.WriteLine("WebApiManager - Failed full sync in " + span.TotalSeconds + " seconds with total timeout " + totalTimeoutSeconds);
            }

            return fullSyncSuccess;
        }

    }
}
