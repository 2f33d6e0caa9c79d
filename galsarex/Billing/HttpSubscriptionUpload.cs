/*
 * Reports a subscription to a backend web API by posting JSON over HTTP, with retry wrappers
 * around two single-shot calls. UpdateBackend posts the subscription type, token and email to the
 * insertsubscription endpoint. BackupUpdateBackend posts a 30-day expiration with a
 * device-dependent comment to the insertexpiration endpoint. Each single call builds its own
 * HttpClient, treats any response body containing "Success" as success, and turns timeouts and
 * other exceptions into false, so the wrappers only ever see a bool. The wrappers retry at once
 * with no delay and stop at the first success.
 */
using common;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using galsarex.Signup;

namespace galsarex.Billing
{
    class HttpSubscriptionUpload
    {
        /// <summary>
        /// Calls UpdateBackend up to 10 times in a row; since each call can wait up to its 30
        /// second timeout, the worst case is about 10 × 30 = 300 seconds before false is returned.
        /// </summary>
        public static async Task<bool> UpdateBackendPersistently(string subscriptionMail, string token, string subscriptionType)
        {
            int attemptCount = 10;
            int i = 0;
            while(i < attemptCount)
            {
                bool result = await UpdateBackend(subscriptionMail, token, subscriptionType);
                if(result == true)
                {
                    // i counts the failures before this success, so a success on the third call
                    // logs 2.
                    Console.WriteLine("HttpSubscriptionUplodate - Successfully updated backend with subscription info after " + i + " failed attempts");
                    return true;
                }

                i++;
            }

            Console.WriteLine("HttpSubscriptionUplodate - >> ERROR << - Failed to update backend with subscription info after " + attemptCount + " failed attempts");

            return false;
        }
        public static async Task<bool> UpdateBackend(string subscriptionMail, string token, string subscriptionType)
        {
            // The base address is whatever ApiHost returns for the given host string, combined
            // below with a relative path.
            string domain = common.WebSync.CustomHttpClient.ApiHost("https://api.subscriptions.example");
            string path = "/api/tiimosubscriptions/insertsubscription";

            // A new client per call, with a 30 second timeout; a request that runs past it ends in
            // the TaskCanceledException branch.
            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(domain);
            client.Timeout = TimeSpan.FromSeconds(30);

            // Serialized by Json.NET with these property names as the JSON keys, so renaming a
            // member changes what the endpoint receives.
            var paymentObject = new
            {
                SubscriptionType = subscriptionType,
                Token = token,
                SecretCode = "<secret-code>",
                Email = subscriptionMail
            };

            Console.WriteLine("HttpSubscriptionUpload - Update backend paraters: SubscriptionType = " + subscriptionType + " - SubscriptionMail = " + subscriptionMail);

            try
            {
                HttpResponseMessage result = await client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(paymentObject), Encoding.UTF8, "application/json"));

                string success = await result.Content.ReadAsStringAsync();

                Console.WriteLine("HttpSubscriptionUpload - On actual subscription responded with " + success);

                // Only the body text is checked, not the HTTP status code: a body containing
                // "Success" anywhere, with that exact casing, counts as success.
                if (success.Contains("Success") == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Console.WriteLine("HttpSubscriptionUpload - Time out exception when uploading actual subscription");

                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpSubscriptionUpload - Exception when uploading actual subscription. " + e);

                return false;
            }
        }

        /// <summary>
        /// Same loop as UpdateBackendPersistently but with 5 attempts and no log line when all of
        /// them fail.
        /// </summary>
        public static async Task<bool> BackupUpdateBackendPersistently(string subscriptionMail)
        {
            int attemptCount = 5;
            int i = 0;
            while (i < attemptCount)
            {
                bool result = await BackupUpdateBackend(subscriptionMail);
                if (result == true)
                {
                    Console.WriteLine("HttpSubscriptionUplodate - Backend Backup Update succeded after " + i + " attempts");
                    return true;
                }

                i++;
            }

            return false;
        }

        public static async Task<bool> BackupUpdateBackend(string subscriptionMail)
        {
            // The device type set during platform setup picks the comment; for any other type the
            // comment stays "Added from phone".
            CurrentDevice currentDevice = Phone.Instance;

            string domain = common.WebSync.CustomHttpClient.ApiHost("https://api.subscriptions.example");
            string path = "/api/tiimosubscriptions/insertexpiration";

            HttpClient client = new HttpClient();
            client.BaseAddress = new Uri(domain);
            client.Timeout = TimeSpan.FromSeconds(30);

            string comment = "Added from phone";
            if(currentDevice.type == CurrentDevice.Type.iPhone)
            {
                // DateTime.Now is turned into text with the current culture and followed by the
                // signup comment from SignupManager.
                comment = "Created from iOS device at " + DateTime.Now + " " + SignupManager.Instance().SignupComment;
            }

            if (currentDevice.type == CurrentDevice.Type.Android)
            {
                comment = "Created from Android device at " + DateTime.Now + " " + SignupManager.Instance().SignupComment;
            }

            var paymentObject = new
            {
                ExpirationDays = 30,
                Comment = comment,
                SecretCode = "<secret-code>",
                Email = subscriptionMail
            };

            Console.WriteLine("HttpSubscriptionUpload - Uploading expiration subscription with : SubscriptionMail = " + subscriptionMail + " comment = " + comment);

            try
            {
                HttpResponseMessage result = await client.PostAsync(path, new StringContent(JsonConvert.SerializeObject(paymentObject), Encoding.UTF8, "application/json"));

                string success = await result.Content.ReadAsStringAsync();

                Console.WriteLine("HttpSubscriptionUpload - On expiration subscription responded with " + success);

                if (success.Contains("Success") == true)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Threading.Tasks.TaskCanceledException)
            {
                Console.WriteLine("HttpSubscriptionUpload - Time out exception when uploading expiration subscription");

                return false;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpSubscriptionUpload - Exception when uploading expiration subscription. " + e);

                return false;
            }
        }
    }
}
