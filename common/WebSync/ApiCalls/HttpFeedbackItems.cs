/*
 * Sends locally recorded feedback items to the backend one at a time, marking each item the server
 * accepts with status OK, and then persists the feedback manager once the whole batch has been
 * tried. A boolean flag makes a second batch call return at once while one is still running.
 */
using common.Core;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync.ApiCalls {
    class HttpFeedbackItems {

        private readonly WebApiManager apiManager;
        private readonly CurrentDevice device;


        private bool currentlyTransferingFeedbackItems = false;

        public HttpFeedbackItems(CurrentDevice device, WebApiManager apiManager) {
            this.apiManager = apiManager;
            this.device = device;
        }

        public async Task TransferFeedbackItemsToBackend() {

            // Returning here drops the request instead of queuing it, so items missed this way
            // wait for a later call.
            if (currentlyTransferingFeedbackItems) {
                Console.WriteLine("WebApiManager - Already in the progress of transfering feedback items to the backend. Aborting new call");
                return;
            }

            currentlyTransferingFeedbackItems = true;

            var items = device.FeedbackManager.GetItemsMissedByBackend();
            foreach (FeedbackItem item in items) {
                await TransferFeedbackItemToBackend(item);
            }

            // Persist runs even when some items failed, which saves the TransferredToBackend marks
            // of the ones that did succeed.
            device.FeedbackManager.Persist();

            currentlyTransferingFeedbackItems = false;
        }

        public async Task TransferFeedbackItemToBackend(FeedbackItem item) {

            String currentProfileId = item.ProfileId;

            try {


                // Each post waits up to 30000 ms. A status other than OK, or any exception, leaves
                // the item unmarked and is only logged, so one bad item does not stop the batch.
                var response = await CustomHttpClient.PostAsyncWithAccessToken(device, "/api/profiles/" + currentProfileId + "/activities/feedback",
                    new {
                        ActivityId = item.ActivityId,
                        ProfileId = item.ProfileId,
                        Type = item.Type,
                        FeedbackTime = item.Time,
                        CreatedOnPhone = item.CreatedOnPhone
                    },
                    null,
                    30000);

                if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                    Console.WriteLine("WebApiManager - Feedback item was successfully transferred to backend");
                    item.TransferredToBackend = true;
                } else {
                    Console.WriteLine("WebApiManager - Feedback item failed to be transferred to backend");
                }

            } catch(Exception e) {
                Console.WriteLine("WebApiManager - Feedback item failed to be transferred to backend with exception " + e);
            }
        }
    }
}
