/*
 * Sends one activity to the backend, creating it with a POST or changing it with a PUT on the same
 * path, with a body built by DaltavioActivityToContent. Both calls need a current profile and
 * retry once after an expired access token. Success means only that the request finished without
 * an exception; the response body is logged.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using common.Core;
using common.WebSync;
using Newtonsoft.Json;
using galsarex.Core;


namespace galsarex.HttpCalls
{
    class HttpAddActivity
    {
        
		/// <summary>
		/// The current profile ID is only checked for null and is not sent; the body carries
		/// activity.ProfileId instead.
		/// </summary>
		public static async Task<bool> AddActivity(DaltavioActivity activity)
        {

            string currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            if (currentProfileId == null)
            {
                Console.WriteLine("No current profile in ProfileManager - Schedule cannot be retrieved");
                return false;
            } 
            var requestPath = "/api/activities";
			var content = DaltavioActivityToContent(activity);

			try
			{
				var response = await CustomHttpClient.PostAsyncWithAccessToken(Phone.Instance, requestPath, content);
				var result = await response.Content.ReadAsStringAsync();
				// An expired access token is refreshed and the activity sent once more.
				if (await Phone.Instance.WebApiManager.InvalidAccessTokenUsed(result))
					result = await (await CustomHttpClient.PostAsyncWithAccessToken(Phone.Instance, requestPath, content)).Content.ReadAsStringAsync();
				Console.WriteLine("HttpAddActivity - On Add Activity - Response was " + result);
				// True is returned whatever the status or body, even after the retry; only an
				// exception returns false.
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("HttpAddActivity - Exception on Add Activity - " + e);
				return false;
			}
            
        }


		/// <summary>
		/// Same as AddActivity but with PUT. The activity is identified by the IDs in the body, not
		/// by the path.
		/// </summary>
		public static async Task<bool> UpdateActivity(DaltavioActivity activity)
		{

			string currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
			if (currentProfileId == null)
			{
				Console.WriteLine("No current profile in ProfileManager - Schedule cannot be retrieved");
				return false;
			}
			var requestPath = "/api/activities";
            
			var content = DaltavioActivityToContent(activity);

			try
			{
				var response = await CustomHttpClient.PutAsyncWithAccessToken(Phone.Instance, requestPath, content);
				var result = await response.Content.ReadAsStringAsync();
				if (await Phone.Instance.WebApiManager.InvalidAccessTokenUsed(result))
					result = await (await CustomHttpClient.PutAsyncWithAccessToken(Phone.Instance, requestPath, content)).Content.ReadAsStringAsync();
				Console.WriteLine("HttpAddActivity - On Update Activity - Response was " + result);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("HttpAddActivity - Exception on Update Activity - " + e);
				return false;
			}

		}

		/// <summary>
		/// Flattens the activity into an anonymous object whose member names become the field
		/// names, with a nested ActivitySchedule object.
		/// </summary>
		private static object DaltavioActivityToContent(DaltavioActivity activity)
		{

            // Times are converted to UTC and written in the sortable "s" format with Z appended,
            // which drops fractional seconds. Example: 09:30:15.5 local time in a UTC+2 zone
            // becomes …T07:30:15Z.
            var startTime = activity.StartTime.ToUniversalTime().ToString("s") + "Z";
			var endTime = activity.EndTime.ToUniversalTime().ToString("s") + "Z";
            // A schedule with no end date is sent as DateTime.MaxValue, the app's value for no end.
            var repeatEndTime = (activity.ActivitySchedule.EndDate ?? DateTime.MaxValue).ToUniversalTime().ToString("s") + "Z";

			// Only four schedule fields are sent, and EndDate goes as the formatted string even
			// when EnableEndDate is false.
			var schedule = new
			{
				ActivityScheduleId = activity.ActivitySchedule.ActivityScheduleId,
				RepeatSettings = activity.ActivitySchedule.RepeatSettings,
				EnableEndDate = activity.ActivitySchedule.EnableEndDate,
				EndDate = repeatEndTime
			};
			

			// The other fields are copied unchanged, so StarsStartTime and StarsEndTime do not get
			// the UTC formatting applied to StartTime and EndTime.
			return new
			{
				ActivityId = activity.ActivityId,
				OriginalActivityId = activity.OriginalActivityId,
				Description = activity.Description,
				StartTime = startTime,
				EndTime = endTime,
				NotifyBeforeEnd = activity.NotifyBeforeEnd,
				EnableNotifyBeforeEnd = activity.EnableNotifyBeforeEnd,
				EnableNotifyStart = activity.EnableNotifyStart,
				EnableNotifyHalfway = activity.EnableNotifyHalfway,
				IconId = activity.IconId,
				AllowEarlyStart = activity.AllowEarlyStart,
				AllowEarlyEnd = activity.AllowEarlyEnd,
				VibrationStrength = activity.VibrationStrength,
				ProfileId = activity.ProfileId,
				ProgressBarColor = activity.ProgressBarColor,
				ProgressBarColorHex = activity.ProgressBarColorHex,
				Stars = activity.Stars,
                StarsEndTime = activity.StarsEndTime,
                StarsStartTime = activity.StarsStartTime,
				Title = activity.Title,
				UseProgressbarCountdown = activity.UseProgressbarCountdown,
				VibrationTimes = activity.VibrationTimes,
				Icon = activity.Icon,
				ActivitySchedule = schedule,
			};
		}
    }
}
