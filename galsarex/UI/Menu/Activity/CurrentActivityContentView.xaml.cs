/*
 * Shows the current activity as a title, a description, a progress bar, a time-left label and
 * begin and end labels, together with an ActivityIconView that is added in code. The localized
 * hour and minute words are read once in the constructor and then reused by every time-left
 * update. Update pushes a single activity to the icon and to each label. OnLogout blanks all of
 * them and puts the default icon back.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using galsarex.translation;
using common.Core;

namespace galsarex.UI.Menu.Activity {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CurrentActivityContentView : ContentView {
        ActivityIconView activityIconView;

        /// <summary>
        /// Singular and plural unit words, which are passed on to TimeFormatter.FormatTimeSpan.
        /// </summary>
        string hour, hours, minute, minutes;

        public CurrentActivityContentView() {
            InitializeComponent();

            // This must run before any Update call, because UpdateTimeLeft passes these four
            // strings along.
            SetuptextFields();

            activityIconView = new ActivityIconView();

            // The icon view goes into column 0, row 1 of the grid defined in the XAML.
            CurrentActivityGrid.Children.Add(activityIconView, 0, 1);
        }

        void SetuptextFields() {
            hour    = AppResource.General_Hour;
            hours   = AppResource.General_Hours;
            minute  = AppResource.General_Minute;
            minutes = AppResource.General_Minutes;
        }

        internal void Update(DaltavioActivity activity) {
            // The icon goes first, then the labels, progress, remaining time and time span, all
            // taken from the same activity object.
            activityIconView.UpdateCurrentActivityIcon(activity);

            UpdateLabels(activity);
            UpdateProgressBar(activity);
            UpdateTimeLeft(activity);
            UpdateTimeSpan(activity);
        }

        private void UpdateLabels(DaltavioActivity activity) {
            // The text is assigned only when it has changed, so an unchanged title does not raise
            // a property change.
            if (LabelActivityTitel.Text != activity.Title) {
                LabelActivityTitel.Text = activity.Title;
            }

            if (LabelActivityDescription.Text != activity.Description) {
                LabelActivityDescription.Text = activity.Description;
            }
        }

        private void UpdateTimeLeft(DaltavioActivity activity) {
            // Formats the time remaining until EndTime using the unit words read in the
            // constructor. The two trailing arguments are passed as empty strings.
            string timeLeft = common.Tools.TimeFormatter.FormatTimeSpan(activity.EndTime, hour, hours, minute, minutes, "", "");
            timeLeft = timeLeft + " " + AppResource.CurrentActivity_Left; 
            LabelActivityTimeLeft.Text = timeLeft;
        }

        private void UpdateTimeSpan(DaltavioActivity activity) {
            LabelActivityTimeSpanBegin.Text = common.Tools.TimeFormatter.ActivityBeginToString(activity, Phone.Instance);
            LabelActivityTimeSpanEnd.Text = common.Tools.TimeFormatter.ActivitiyEndToString(activity, Phone.Instance);
        }

        private void UpdateProgressBar(DaltavioActivity activity) {
            // A Xamarin.Forms ProgressBar shows values from 0 to 1.
            ProgressBar.Progress = common.Tools.TimeFormatter.ProgressForActivity(activity, Phone.Instance);
        }

        public void OnLogout() {
            // The icon reset is queued onto the main thread, while the labels and progress below
            // are cleared straight away.
            activityIconView.ShowDefaultIcon();

            LabelActivityTitel.Text = "";
            LabelActivityDescription.Text  = "";
            LabelActivityTimeSpanBegin.Text = "";
            LabelActivityTimeSpanEnd.Text   = "";
            LabelActivityTimeLeft.Text      = "";
            ProgressBar.Progress            = 0;
        }
    }
}
