/*
 * Asks a verification endpoint for the subscription status of an email and maps the text reply to
 * a SubscriptionStatus. Expired replies are split into service segments, and the service with the
 * earliest expiry date, ignoring "Manual", decides which Expired value is returned. Unrecognised
 * replies, timeouts and other exceptions all resolve to Approved. It is a lazy singleton holding
 * the first device passed in.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace common.WebSync
{
    class SubscriptionManager
    {
        static SubscriptionManager instance;
        private readonly CurrentDevice device;

        public static SubscriptionManager Instance(CurrentDevice device)
        {
            if (instance == null)
                instance = new SubscriptionManager(device);
            return instance;
        }

        DateTime lastSubcriptionVerification = DateTime.MinValue;

        SubscriptionManager(CurrentDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Uses a fresh HttpClient with its default timeout, and the email is appended to the path
        /// as given, without escaping.
        /// </summary>
        public async Task<SubscriptionStatus> GetSubscriptionStatus(string email)
        {
            string baseAddress = CustomHttpClient.ApiHost("https://dev-api.example");
            string endpoint = "/api/tiimosubscriptions/verify/email/" + email;
            HttpClient httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(baseAddress);
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, endpoint);
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation("ClientKey", "YOUR_CLIENT_KEY");

            try
            {
                HttpResponseMessage response = await httpClient.SendAsync(request);
                string responseString = await response.Content.ReadAsStringAsync();

                Console.WriteLine("SubscriptionManager - Servers verification response for email " + email + " was " + responseString);

                // These are substring tests on the raw body, checked in this order, and the first
                // match wins; a body matching none of them, such as an error page, counts as
                // Approved.
                if (responseString.Contains("Valid") || responseString.Contains("PermittedByEmergency"))
                    return SubscriptionStatus.Approved;
                else if (responseString.Contains("UserNotFound"))
                    return SubscriptionStatus.NoSubscription;
                else if (responseString.Contains("Expired"))
                    return GetExpiredType(responseString);
                else
                    return SubscriptionStatus.Approved;
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("SubscriptionManager - Time out exception when getting subscription status.");
                return SubscriptionStatus.Approved;
            }
            catch (Exception e)
            {
                Console.WriteLine("SubscriptionManager - Exception when getting subscription status. " + e);
                return SubscriptionStatus.Approved;
            }
        }

        /// <summary>
        /// Quotes are stripped, then the text is split on '|': the first segment is the status, and
        /// each later one is a service name, a space and a day/month/year date. With "Expired|Apple
        /// d1|Stripe d2" and d2 earlier than d1, Stripe is picked and ExpiredStripe returned.
        /// </summary>
        SubscriptionStatus GetExpiredType(string jsonRespons)
        {
            jsonRespons = jsonRespons.Replace("\"", string.Empty);
            string[] items = jsonRespons.Split('|');

            // Fewer than two segments means there is no service segment to inspect.
            if (items.Length < 2)
            {
                Console.WriteLine("SubscriptionManager - Failure in 'GetExpiredType' - Length less than two");
                return SubscriptionStatus.ExpiredUnknown;
            }

            //Remove first element, as it contains the invalid/expired status
            bool removeFirstElement = true;

            System.Tuple<string, DateTime> expiredService = null;
            foreach (string item in items)
            {
                if (removeFirstElement)
                {
                    removeFirstElement = false;
                    continue;
                }

                System.Tuple<string, DateTime> service = GetServiceAndExpirationDate(item);

                if (service == null)
                    continue;

                // Manual entries never decide the type; if only Manual or unparseable segments
                // remain, the result is ExpiredUnknown.
                if (service.Item1.Equals("Manual"))
                    continue;

                if (expiredService == null) //First SERVICE item
                    expiredService = service;
                else
                {
                    // Strict less-than keeps the earlier segment on equal dates.
                    if (service.Item2 < expiredService.Item2)
                        expiredService = service;
                }
            }

            if (expiredService == null)
                return SubscriptionStatus.ExpiredUnknown;

            if (expiredService.Item1.Equals("Stripe"))
            {
                Console.WriteLine("SubsciptionManager - Subscription expired with 'Stripe' at the date " + expiredService.Item2);
                return SubscriptionStatus.ExpiredStripe;
            }
            else if (expiredService.Item1.Equals("Apple"))
            {
                Console.WriteLine("SubsciptionManager - Subscription expired with 'Apple' at the date " + expiredService.Item2);
                return SubscriptionStatus.ExpiredApple;

            }
            else if (expiredService.Item1.Equals("Google"))
            {
                Console.WriteLine("SubsciptionManager - Subscription expired with 'Google' at the date " + expiredService.Item2);
                return SubscriptionStatus.ExpiredGoogle;
            }
            else
            {
                Console.WriteLine("SubscriptionManager - Failure in 'GetExpiredType' - Could not detect type");
                return SubscriptionStatus.ExpiredUnknown;
            }
        }

        /// <summary>
        /// Any failure here, such as a missing space or slash, a non-number, or an impossible date
        /// like month 13, is caught and gives null, so the caller skips that segment.
        /// </summary>
        System.Tuple<string, DateTime> GetServiceAndExpirationDate(string serviceSegment)
        {
            try
            {
                string[] serviceParts = serviceSegment.Split(' ');
                string serviceType = serviceParts[0];
                string expirationDate = serviceParts[1];
                string[] expirationDateValues = expirationDate.Split('/');
                // Each part is parsed as Int16, so values beyond 32767 fail and also land in the
                // catch.
                Int16 day = Int16.Parse(expirationDateValues[0]);
                Int16 month = Int16.Parse(expirationDateValues[1]);
                Int16 year = Int16.Parse(expirationDateValues[2]);
                return Tuple.Create(serviceType, new DateTime(year, month, day));
            }
            catch
            {
                Console.WriteLine("SubscriptionManager - Failure in GetServiceAndExpirationDate with string '" + serviceSegment + "'");
                return null;
            }
        }

        /// <summary>
        /// True for the four Expired values; Approved and NoSubscription give false.
        /// </summary>
        public bool SusbcriptionStatusIsExpired(SubscriptionStatus status)
        {
            return (status == SubscriptionStatus.ExpiredApple
                   || status == SubscriptionStatus.ExpiredGoogle
                   || status == SubscriptionStatus.ExpiredStripe
                   || status == SubscriptionStatus.ExpiredUnknown);
        }

        public enum SubscriptionStatus
        {
            Approved = 0,
            NoSubscription = 1,
            ExpiredUnknown = 2,
            ExpiredGoogle = 3,
            ExpiredApple = 4,
            ExpiredStripe = 5
        }

    }
}
