/*
 * Synchronises questions with the backend in both directions. GetQuestions posts a time window and
 * passes the returned questions to the device's question manager, and TransferQuestionsToBackend
 * posts each answered question the backend has not yet received. The batch transfer shares one
 * deadline across its questions, stops at the first failure, and persists the question manager
 * only when every question went through. A flag keeps a second batch from starting while one runs.
 */
using common.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace common.WebSync.ApiCalls {
    class HttpQuestions {

        private readonly WebApiManager apiManager;
        private readonly CurrentDevice device;


        private bool currentlyTransferingQuestions = false;

        public HttpQuestions(CurrentDevice device, WebApiManager apiManager) {
            this.apiManager = apiManager;
            this.device = device;
        }

        public async Task<bool> GetQuestions(double timeoutSeconds, Guid? sessionId = null) {

            string profileId = device.ProfileManager.GetCurrentProfileId();

            if (profileId == null) {
                Console.WriteLine("No current profile in ProfileManager - Questions cannot be retrieved");
                return false;
            }


            string questionQueryString = "/api/profiles/" + profileId + "/questions/search";

            // Get questions from 24 hours ago
            string startDate = DateTime.Now.AddDays(-1).ToUniversalTime().ToString("s") + "Z";

            // Get one day ahead just to be sure that all question will be downloaded
            string endDate = DateTime.Now.AddDays(1).ToUniversalTime().ToString("s") + "Z";


            // The window dates are in UTC, in the sortable "s" pattern with Z appended. sessionId
            // is handed on unchanged, and timeoutSeconds is turned into milliseconds, so 30
            // becomes 30000.
            try {
                var response = await CustomHttpClient.PostAsyncWithAccessToken(device, questionQueryString,
                                                                    new
                                                                    {
                                                                        StartTime = startDate,
                                                                        EndTime = endDate
                                                                    },
                                                                    sessionId,
                                                                    timeoutSeconds * 1000);



                // The body is read and parsed whatever the status code, and an exception thrown
                // inside OnQuestionsReceive is also caught below and gives false.
                OnQuestionsReceive(await response.Content.ReadAsStringAsync());

                return true;
            } catch(TimeoutException e) {

                Console.WriteLine("WebApiManager - Time out exception when loading questions. Get questions is aborted - " + e);
                return false;

            } catch(Exception e) {
                Console.WriteLine("WebApiManager - Exception when loading questions. Get questions is aborted - " + e);
                return false;
            }
        }

        private void OnQuestionsReceive(string questionsJson) {

            List<DaltavioQuestion> questions;


            // An empty array skips the converter but still calls ReceiveQuestionsFromWeb, so the
            // manager receives a result even when it is an empty list.
            if (questionsJson.Equals("[]")) {
                questions = new List<DaltavioQuestion>();
            } else {
                questions = Tools.JsonConverter.WebJsonToQuestions(questionsJson);
            }

            device.DaltavioQuestionManager.ReceiveQuestionsFromWeb(questions);
        }

        // Returns true if all items successfully transferred
        public async Task<bool> TransferQuestionsToBackend(double totalTimeoutSeconds) {

            // A call made during a running transfer reports false, the same as a failed transfer,
            // so PerformCompleteSync and the timed sync count it as a failure.
            if (currentlyTransferingQuestions) {
                Console.WriteLine("WebApiManager - Already in the progress of transfering questions to the backend. Aborting new call");
                return false;
            }

            currentlyTransferingQuestions = true;

            var questions = device.DaltavioQuestionManager.GetQuestionsMissedByBackend();

            var deadline = DateTime.Now.AddSeconds(totalTimeoutSeconds);

            foreach (var question in questions) {

                // Each question gets only the time left on the shared deadline. With
                // totalTimeoutSeconds 10 and a first post taking 3 s, the second question gets
                // about 7000 ms.
                var remainingMilliseconds = (deadline - DateTime.Now).TotalMilliseconds;
                if (remainingMilliseconds < 0) {
                    Console.WriteLine("WebApiManager - Time out during TransferQuestions with total timeout given " + totalTimeoutSeconds);
                    currentlyTransferingQuestions = false;
                    return false;
                }

                bool success = await TransferQuestionToBackend(question, remainingMilliseconds);

                // The loop stops at the first failed question and skips Persist, so marks set on
                // earlier questions in this run are not saved by this call. The flag is cleared on
                // every return path after it is set.
                if (!success) {
                    currentlyTransferingQuestions = false;
                    return false;
                }
            }

            device.DaltavioQuestionManager.Persist();

            currentlyTransferingQuestions = false;

            return true;
        }

        public async Task<bool> TransferQuestionToBackend(DaltavioQuestion question, double timeoutMilliseconds = 10000) {

            String currentProfileId = question.ProfileId;

            // The answer object is serialized to its own JSON string and sent in the AnswerJson
            // field, nested as text inside the request body.
            String answerJson = JsonConvert.SerializeObject(question.Answer);

            try {


                var response = await CustomHttpClient.PostAsyncWithAccessToken(device, "/api/profiles/" + currentProfileId + "/questions/feedback",
                    new {
                        QuestionInstanceId = question.QuestionId,
                        ProfileId = question.ProfileId,
                        Type = 2,
                        AnswerTime = question.AnswerTime,  
                        CreatedOnPhone = false,
                        AnswerJson = answerJson
                    }, 
                    null,
                    timeoutMilliseconds);



                // Only status OK counts. Any other status, including other success codes, logs the
                // response body and returns false without marking the question.
                if (response.StatusCode == System.Net.HttpStatusCode.OK) {
                    Console.WriteLine("WebPortalHandler - Question was successfully transferred to backend");
                    question.TransferredToBackend = true;
                    return true;
                } else {
                    Console.WriteLine("WebPortalHandler - Question failed to be transferred to backend. Http response " + await response.Content.ReadAsStringAsync());
                    return false;
                }

            } catch (Exception e) {
                Console.WriteLine("WebPortalHandler - Question failed to be transferred to backend with exception " + e);
                return false;
            }
        }
    }
}
