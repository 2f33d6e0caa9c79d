using common.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync.ApiCalls {
    /// <summary>
    /// Downloads icon images into the device repository in three ways: per schedule activity, for
    /// the whole profile, and through a background queue.
    /// </summary>
    class HttpImages {

        private readonly WebApiManager apiManager;
        private readonly CurrentDevice device;

        // need to keep track of, that we are not spawning more DownloadAllImagesForProfile's when all. content is not finshed
        private bool currentlyDownloadingAllImagesForProfile = false;

        private Dictionary<string, DaltavioIcon> queuedIcons;
        private Task queueTask;


        public HttpImages(CurrentDevice device, WebApiManager apiManager) {
            this.apiManager = apiManager;
            this.device = device;
        }

        //fetching icons in background - start
        public async Task<bool> GetMissingImages(double totalTimeoutSeconds) {

            var deadline = DateTime.Now.AddSeconds(totalTimeoutSeconds);

            List<DaltavioActivity> activities = device.DaltavioSchedule.GetAllActivities();
            bool allIconsLoadedSuccessfully = true;

            foreach (var activity in activities) {
                // Icons already stored are skipped without a time check, so they never cause a
                // timeout.
                if (!device.Repository.HasImage(activity.IconId)){

                    var remainingSeconds = (deadline - DateTime.Now).TotalSeconds;
                    // Checked before each download, so the last download may still start with only
                    // a little time left.
                    if(remainingSeconds < 0) {
                        Console.WriteLine("WebApiManager - Time out during GetMissingImages with total timeout given " + totalTimeoutSeconds);
                        return false;
                    }

                    bool iconLoadedSuccessfuly = await GetImage(activity.Icon.Url, activity.Icon.IconId, remainingSeconds);

                    if (!iconLoadedSuccessfuly) {
                        allIconsLoadedSuccessfully = false;
                        // continue loading other icons
                    }
                }
            }

            return allIconsLoadedSuccessfully;
        }

        /// <returns> Returns true if a resource was found. This does not imply that the resource corresponds to an image </returns>
        public async Task<bool> GetImage(string fullUrl, string iconId, double timeoutSeconds = 15) {

            DateTime start = DateTime.Now;

            // Returns true for an icon already stored, so callers see cached and downloaded icons
            // alike.
            if (device.Repository.HasImage(iconId)) {
                Console.WriteLine("HttpImages - Aborted downloading icon id " + iconId + " as it is already stored locally");
                return true;
            }


            try {

                HttpClient httpClient = new HttpClient();
                // The full URL is the base address and the request path is empty, so the request
                // goes to that exact URL.
                httpClient.BaseAddress = new Uri(fullUrl);
                httpClient.Timeout = TimeSpan.FromSeconds(timeoutSeconds);

                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, "");

                var response = await httpClient.SendAsync(requestMessage);
                // An error status such as not found stores nothing and counts as a failure.
                if (!response.IsSuccessStatusCode) {
                    Console.WriteLine("HttpImages failed for iconId " + iconId + " and url " + fullUrl + " with status code " + response.StatusCode);
                    return false;
                }

                var imageBytes = await response.Content.ReadAsByteArrayAsync();
                device.Repository.SaveImageAsBytes(iconId, imageBytes);

                Console.WriteLine("HttpImages - Successfully downloaded image for icon with id " + iconId);

                return true;
            } catch (TaskCanceledException) {


                var span = DateTime.Now - start;
                Console.WriteLine("HttpImages - Time out exception when loading iconId . " + iconId + " and url " + fullUrl + ". Get Image is aborted. Duration was " + span.TotalSeconds + " seconds and timeout was set to " + timeoutSeconds);


                return false;
            } catch (Exception e) {

                Console.WriteLine("HttpImages failed for iconId " + iconId + " and url " + fullUrl);
                Console.WriteLine("HttpImages failed with exception " + e);
                return false;
            }
        }

        /// <summary>
        /// Runs GetAllProfileIcons() , which creates a HTTPClient call to the server with Get
        /// Thereafter each iconURL in the given list is downloaded
        /// </summary>
        public void DownloadAllImagesForProfile() {

            if (currentlyDownloadingAllImagesForProfile) {
                Console.WriteLine("HttpImages - DownloadAllImagesForProfile called, but it is already running. Skipping request");
                return;
            }



            // Runs in the background and returns before any download ends; the flag is set before
            // the task starts, so a second call close after is skipped.
            currentlyDownloadingAllImagesForProfile = true;
            Task.Run(async () => {

                currentlyDownloadingAllImagesForProfile = true;

                var icons = await GetAllProfileIcons();
                if (icons != null) {
                    foreach (var icon in icons) {
                        await DownloadIcon(icon);
                    }
                }

                currentlyDownloadingAllImagesForProfile = false;

            });
        }

        private async Task DownloadIcon(DaltavioIcon icon) {
            if (device.Repository.HasImage(icon.IconId)) {
                return;
            }
            await GetImage(icon.Url, icon.IconId);
        }


        /// <summary>
        /// HTTP request with Get that a list of DaltavioIcons from the web server and onto the caller.
        /// </summary>
        /// <returns>Returns List<DaltavioIcon> that refer to all images for category and standard.</returns>
        public async Task<List<DaltavioIcon>> GetAllProfileIcons()
        {
            // The id is used only for the null check; the request does not depend on the profile.
            string profileId = device.ProfileManager.GetCurrentProfileId();

            if (profileId == null)
            {
                Console.WriteLine("HttpIcons - No current profile id. Aborting Get all icons");
                return null;
            }

            String api = "api/icon";
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, api);

            try
            {
                var response = await CustomHttpClient.SendAsync(httpRequest, device, null, 30000);

                string responseBody = await response.Content.ReadAsStringAsync();
                // An empty or "null" body gives a null list, and icons.Count then throws and lands
                // in the catch, which returns null.
                List<DaltavioIcon> icons = JsonConvert.DeserializeObject<List<DaltavioIcon>>(responseBody);

                Console.WriteLine("HttpIcons - Successfully fetched info for " + icons.Count + " icons");
                return icons;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpIcons - Exception on get all icons - " + e);
                return null;
            }
        }


        /// <summary>
        /// Keyed by IconId, so queueing the same icon twice keeps only the first entry.
        /// </summary>
        public void QueueIconDownload(DaltavioIcon icon) {
            if (queuedIcons == null) {
                queuedIcons = new Dictionary<string, DaltavioIcon>();
            }
            if (!queuedIcons.ContainsKey(icon.IconId)) {
                queuedIcons.Add(icon.IconId, icon);
            }
            EnsureDownloadQueue();
        }

        public void EnsureDownloadQueue() {
            if (queuedIcons == null || (queuedIcons.Count == 0)) {
                return;
            }
            // Starts a new worker only when none is running; a finished or cancelled task is
            // replaced.
            if (queueTask == null || queueTask.IsCanceled || queueTask.IsCompleted) {
                // The task runs until OnQueuedDownload has emptied the queue, so later
                // EnsureDownloadQueue calls do not start a second worker next to the first.
                queueTask = Task.Run(() => {
                    return OnQueuedDownload();
                });
            }
        }


        /// <summary>
        /// A failed icon stays first in the queue and is tried again at once; 25 failures in a row,
        /// counted across icons and reset by any success, stop the loop.
        /// </summary>
        private async Task OnQueuedDownload() {

            int failcount = 0;

            while (queuedIcons.Count != 0) {

                var icon = queuedIcons.ElementAt(0).Value;

                bool success = await GetImage(icon.Url, icon.IconId);

                if (success) {
                    Console.WriteLine("HttpImages - OnQueueDownload. Successfully downloaded 1 icon out of " + queuedIcons.Count + " queued icons");
                    failcount = 0;
                    queuedIcons.Remove(icon.IconId);
                } else {
                    failcount++;
                    Console.WriteLine("HttpImages - >> WARNING <<  - OnQueueDownload. Failed to download 1 icon out of " + queuedIcons.Count + " queued icons. Incrementing fail count to " + failcount);
                }

                if (failcount >= 25) {
                    Console.WriteLine("HttpImages - >> ERROR << - OnQueueDownload icon out of " + queuedIcons.Count + " queued icons. Fail count reached and download is aborted!");
                    break;
                }
            }

        }

        //fetching icons in background - end
    }
}
