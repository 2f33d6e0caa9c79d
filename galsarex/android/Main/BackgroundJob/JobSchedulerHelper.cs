using Android.App;
using Android.App.Job;
using Android.Content;
using Java.Lang;

namespace galsarex.android.Main.BackgroundJob
{
    /// <summary>
    /// Helpers for building JobScheduler jobs.
    /// </summary>
    public static class JobSchedulerHelper
    {
        /// <summary>
        /// Job ids must stay unique within the app so that jobs do not replace each other.
        /// </summary>
        public static int OnBackgroundUpdateJobId = 5200;
        public static int OnPushNotificationJobId = 5201;

        // Creates a JobInfo.Builder able to be used to build a specific job as defined by T that extends JobService
        public static JobInfo.Builder CreateJobBuilderUsingJobId<T>(int jobId) where T : JobService
        {
            var jobServiceClass = Class.FromType(typeof(T));
            var serviceComponent = new ComponentName(Application.Context, jobServiceClass);

            return new JobInfo.Builder(jobId, serviceComponent);
        }
    
    }
}
