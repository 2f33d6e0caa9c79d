/*
 * Deletes activities on the backend. The bulk entry point splits a list into repeating and single
 * activities. It deletes each repeating one with its own DELETE to the multipleActivity endpoint,
 * one after another, then sends all single ones in one batch DELETE. Each request carries a JSON
 * body built from DeleteActivityViewModel, needs a current profile and is sent again once after an
 * expired access token.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using common.Core;
using common.WebSync;
using Newtonsoft.Json;
using galsarex.Core;

namespace galsarex.HttpCalls
{
    class HttpDeleteActivity
    {
        /// <summary>
        /// Every request is attempted even after one fails, and the result is true only when all of
        /// them returned true. Example: three repeating and two single activities make four
        /// requests, three sequential deletes and one batch of two.
        /// </summary>
        public static async Task<bool> DeleteActivitiesAndRepeats(List<DaltavioActivity> activities)
		{
            var repeatingActivities = new List<DaltavioActivity>();
            var singleActivities = new List<DaltavioActivity>();
            // IsRepeating alone decides the group, and a null list throws before any request is
            // sent.
            foreach(var activity in activities)
            {
                if(activity.IsRepeating())
                {
                    repeatingActivities.Add(activity);
                    continue;
                }
                singleActivities.Add(activity);
            }

            var totalSuccess = true;
            foreach(var repeatActivity in repeatingActivities)
            {
                var result = await DeleteRepeatingActivity(repeatActivity);
                if(!result)
                {
                    totalSuccess = false;
                }
            }
            // The batch call runs even when no single activities were given, and then sends an
            // empty JSON array.
            var resultNoRepeats = await DeleteActivitiesWithoutRepeats(singleActivities);
            if (!resultNoRepeats)
            {
                totalSuccess = false;
            }
            return totalSuccess;
        }

		/// <summary>
		/// Without a current profile it returns false, with no logging and no request.
		/// </summary>
		public static async Task<bool> DeleteRepeatingActivity(DaltavioActivity activity)
		{

            string currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            if (currentProfileId == null)
            {
                return false;
            } 

			string content = GetDeleteActivityModel(activity);
			string url = "api/repeatactivities/multipleActivity";

			// The DELETE request is built by hand so it can carry a JSON body; the same body
			// string is reused for the request that is sent again.
			var request = new HttpRequestMessage(new HttpMethod("DELETE"), url) { Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json") };

			try
			{
				var response = await CustomHttpClient.SendAsync(request, Phone.Instance);
				var result = await response.Content.ReadAsStringAsync();
				// An expired access token is refreshed and the request, which cannot be sent twice, made again.
				if (await Phone.Instance.WebApiManager.InvalidAccessTokenUsed(result))
					result = await (await CustomHttpClient.SendAsync(new HttpRequestMessage(new HttpMethod("DELETE"), url) { Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json") }, Phone.Instance)).Content.ReadAsStringAsync();
				Console.WriteLine("HttpDeleteActivity - On Delete Repeating Activity With All Repeats - Response was " + result);
				// True means only that no exception was thrown; the response body is logged, not
				// inspected.
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("HttpDeleteActivity - Exception on On Delete Repeating Activity - " + e);
				return false;
			}
		}

        /// <summary>
        /// Sends all the given activities in one request as a JSON array.
        /// </summary>
        public static async Task<bool> DeleteActivitiesWithoutRepeats(List<DaltavioActivity> activities)
		{

			string currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
			if (currentProfileId == null)
			{
				return false;
			}

			string content = GetDeleteActivitiesModel(activities);
			string url = "api/activities/batch";

			var request = new HttpRequestMessage(new HttpMethod("DELETE"), url) { Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json") };

			try
			{
				var response = await CustomHttpClient.SendAsync(request, Phone.Instance);
				var result = await response.Content.ReadAsStringAsync();
				if (await Phone.Instance.WebApiManager.InvalidAccessTokenUsed(result))
					result = await (await CustomHttpClient.SendAsync(new HttpRequestMessage(new HttpMethod("DELETE"), url) { Content = new StringContent(content, System.Text.Encoding.UTF8, "application/json") }, Phone.Instance)).Content.ReadAsStringAsync();
				Console.WriteLine("HttpDeleteActivity - On Delete Activities Without Repeats - Response was " + result);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("HttpDeleteActivity - Exception on On Delete Activities Without Repeats - " + e);
				return false;
			}
		}

		/// <summary>
		/// Serialises with Json.NET, so StartTime goes through its default DateTime handling rather
		/// than the UTC "s" format that HttpAddActivity uses.
		/// </summary>
		private static string GetDeleteActivityModel(DaltavioActivity activity)
		{
			var content = new DeleteActivityViewModel
			{
                OriginalActivityId = activity.OriginalActivityId,
                ActivityId = activity.ActivityId,
                ProfileId = activity.ProfileId,
				StartTime = activity.StartTime
			};
			return JsonConvert.SerializeObject(content);
		}

		/// <summary>
		/// Produces one model for each activity, in list order.
		/// </summary>
		private static string GetDeleteActivitiesModel(List<DaltavioActivity> daltavioActivities)
		{
			var models = new List<DeleteActivityViewModel>();
            foreach (var activity in daltavioActivities)
			{
				models.Add(new DeleteActivityViewModel
				{
                    OriginalActivityId = activity.OriginalActivityId,
                    ActivityId = activity.ActivityId,
                    ProfileId = activity.ProfileId,
                    StartTime = activity.StartTime
				});
			}
			return JsonConvert.SerializeObject(models);
		}

		/// <summary>
		/// The four properties sent for each activity to delete; their names become the JSON field
		/// names.
		/// </summary>
		class DeleteActivityViewModel
		{
            public string OriginalActivityId { get; set; }
            public string ActivityId { get; set; }
            public string ProfileId { get; set; }
			public DateTime StartTime { get; set; }
		}
    }
}
