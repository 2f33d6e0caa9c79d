/*
 * Asks the backend to create a ready-made activity schedule for the current profile.
 * CreatePremadeSchedule turns the chosen Routine into a title and a start time for today, picks a
 * language code, and posts these as an anonymous object. GetUniversalStartTime supplies that time
 * in UTC as epoch milliseconds.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using common.Tools;
using common.WebSync;
using galsarex.Tools;

namespace galsarex.HttpCalls
{
    public class HttpPremadeSchedule
    {
        public enum Routine
        {
            Morning,
            School,
            Work
        }
        
        /// <summary>
        /// Returns false without a request when no profile is current, and false if the post
        /// throws. True only means the post completed.
        /// </summary>
        public static async Task<bool> CreatePremadeSchedule(Routine routine)
        {
            // Only existing profiles
            var currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            if (currentProfileId == null)
                return false;

            string requestUrl = "/api/activities/premadeschedule";

            PremadeScheduleModel premadeScheduleModel = new PremadeScheduleModel();
            
            // Start time
            string title = "";
            // The value -1 would remain only for a Routine value outside the three checked.
            long startTime = -1;
            if (routine == Routine.Morning)
            {
                title = "Morning";
                startTime = GetUniversalStartTime(7, 0);
            }
            if (routine == Routine.School)
            {
                title = "School";
                startTime = GetUniversalStartTime(8,15);
            }
            if (routine == Routine.Work)
            {
                title = "Work";
                startTime = GetUniversalStartTime(8,30);
            }
            
            string langaugeCode = "EN";
            // Danish gives DA, and every other language falls back to EN.
            if (LanguageHandler.IsDanish())
                langaugeCode = "DA";

            // This anonymous object is the request body, and StartTime goes out as a number.
            var model = new
            {
                ProfileId = currentProfileId,
                LanguageCode = langaugeCode,
                StartTime = startTime,
                Routine = title
            };

            try
            {
                var response = await CustomHttpClient.PostAsyncWithAccessToken(Phone.Instance, requestUrl, model, null, 4000d);
                var content = await response.Content.ReadAsStringAsync();

                Console.WriteLine("HttpPremadeSchedule - On Create Premade Schedule - Response was " + content);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("HttpPremadeSchedule - >> ERROR << - Exception on Create Premade Schedule - " + e);
                return false;
            }
        }
        
        /// <summary>
        /// Builds today's local time at the given hour and minute, converts it to UTC and then to
        /// epoch milliseconds. For example, 8 and 15 give 08:15 local today, which in a zone one
        /// hour ahead of UTC becomes 07:15 UTC before the conversion.
        /// </summary>
        public static long GetUniversalStartTime(int startHour, int startMinutes)
        {
            DateTime time = DateTime.Today;
            time = time.AddHours(startHour);
            var localStartTime = time.AddMinutes(startMinutes);
            DateTime universalTime = localStartTime.ToUniversalTime();
            return TimeFormatter.DateTimeToEpcochMS(universalTime);
        }
        
        private class PremadeScheduleModel
        {
            public string ProfileId { get; set; }
            public string LanguageCode { get; set; }
            public string StartTime { get; set; }
            public string Routine { get; set; }
        }
    }
}
