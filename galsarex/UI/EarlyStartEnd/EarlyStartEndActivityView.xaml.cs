/*
 * Shows a confirmation panel inside an AppPage that either starts the next scheduled activity
 * early or ends the current one early. The caller picks the mode with SetEarlyStart or SetEarlyEnd
 * before showing the view. Confirm then builds a feedback item, adds it to the local feedback
 * store, sends it to the watch, and starts a background upload. After that it hides the view and
 * refreshes the page. Cancel only hides the view.
 */
using common.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using galsarex.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.EarlyStartEnd
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class EarlyStartEndActivityView : ContentView
    {
        private AppPage appPage;

        /// <summary>
        /// Each Set method sets one of these flags to true and the other to false. Both stay false
        /// until a Set method is called, and in that case confirm only logs and hides.
        /// </summary>
        private bool earlyStart;
        private bool earlyEnd;

        public EarlyStartEndActivityView(AppPage appPage)
        {
            InitializeComponent();

            this.appPage = appPage;
        }

        /// <summary>
        /// A later call overwrites the earlier mode, so the same view can be reused for either
        /// prompt.
        /// </summary>
        public void SetEarlyStart ()
        {
            earlyEnd = false;

            earlyStart = true;

            LabelEarlyStartEndActivity.Text = translation.AppResource.EarlyStartEndActivity_EarlyStartPrompt;
        }

        public void SetEarlyEnd ()
        {
            earlyEnd = true;

            earlyStart = false;

            LabelEarlyStartEndActivity.Text = translation.AppResource.EarlyStartEndActivity_EarlyEndPrompt;
        }
           

        private void OnCancelButtonClicked(object sender, EventArgs args)
        {
            appPage.HideEarlyStartEndActivityView();

            Console.WriteLine("EarlyStartEndActivityView - Cancel button clicked");
        }

        private void OnConfirmButtonClicked(object sender, EventArgs args)
        {
            Console.WriteLine("EarlyStartEndActivityView - Confirm button clicked");

            // earlyStart is checked first, but the Set methods never leave both flags true.
            if (earlyStart)
            {
                EarlyStartActivity();   
            }

            else if (earlyEnd)
            {
                EarlyEndActivity();
            }
               
            else
            {
                Console.WriteLine("EarlyStartEndActivityView - Error. View neither set to early end or early start");
            }

            // This runs whatever the branch did, including after a helper has already hidden the
            // view because there was no activity.
            appPage.HideEarlyStartEndActivityView();
            appPage.RefreshLayout();
        }


        private void EarlyStartActivity ()
        {
            // An early start applies to the next scheduled activity. When there is none, the view
            // is hidden and no feedback is recorded.
            DaltavioActivity nextActivity = Phone.Instance.DaltavioSchedule.GetNextActivity();

            if (nextActivity == null)
            {
                appPage.HideEarlyStartEndActivityView();
                return;
            }   

            string activityId = nextActivity.ActivityId;
            string profileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            FeedbackItem feedbackItem = new FeedbackItem(DateTime.Now, FeedbackItem.FeedbackType.ActivityEarlyStart, activityId, true, profileId);

            Phone.Instance.FeedbackManager.Add(feedbackItem);

            Phone.Instance.WatchSyncManager.TransferFeedbackItems(new List<FeedbackItem> { feedbackItem });
            // Only the start path rebuilds notifications; the end path does not call
            // SetupNotifications.
            Phone.Instance.NotificationManager.SetupNotifications();

            // The upload is not awaited, so confirm returns and the view hides before the transfer
            // finishes.
            Task.Run(async () => { await Phone.Instance.WebApiManager.TransferFeedbackItemsToBackend(); });
        }


        private void EarlyEndActivity ()
        {
            // An early end applies to the activity running now. When none is running, nothing is
            // recorded.
            DaltavioActivity currentActivity = Phone.Instance.DaltavioSchedule.GetCurrentActivity();

            if (currentActivity == null)
            {
                appPage.HideEarlyStartEndActivityView();
                return;
            }

            string activityId = currentActivity.ActivityId;
            string profileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
            FeedbackItem feedbackItem = new FeedbackItem(DateTime.Now, FeedbackItem.FeedbackType.ActivityEarlyEnd, activityId, true, profileId);

            Phone.Instance.FeedbackManager.Add(feedbackItem);
               
            Phone.Instance.WatchSyncManager.TransferFeedbackItems(new List<FeedbackItem> { feedbackItem });

            Task.Run(async () => { await Phone.Instance.WebApiManager.TransferFeedbackItemsToBackend(); });
        }
    }
}
