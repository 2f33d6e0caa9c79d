using System;
using common.Core;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Menu.Activity
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class NextActivityContentView : ContentView
    {
        string hour, hours, minute, minutes, lessThanAMinute;
        public NextActivityContentView()
        {
            InitializeComponent();
            SetupTextFields();
        }

        private void SetupTextFields()
        {
            LabelYouHaveNoDaltavioPlans.Text = AppResource.NextActivity_LabelYouHaveNoDaltavioPlans;
            LabelNextActivity.Text = AppResource.NextActivity_LabelNextActivity;
            LabelStartsIn.Text = AppResource.NextActivity_LabelStartsIn;
            LabelAnd.Text = AppResource.NextActivity_and;

            hour = AppResource.General_Hour;
            hours = AppResource.General_Hours;
            minute = AppResource.General_Minute;
            minutes = AppResource.General_Minutes;
            lessThanAMinute = AppResource.NextActivity_lessThanAMinute;
        }

        internal void SetNextActivity(DaltavioActivity nextActivity)
        {
            LabelNextActivityName.Text = nextActivity.Title;
            Update(nextActivity);

            SetEarlyStartActivityButton(nextActivity);
        }

        private void SetEarlyStartActivityButton(DaltavioActivity nextActivity)
        {
            // The early start button is shown only for activities that allow it, and is hidden
            // again on logout.
            if(nextActivity.AllowEarlyStart)
            {
                StartActivityButton.IsVisible = true;
            } else
            {
                StartActivityButton.IsVisible = false;
            }
        }

        private void OnStartActivityButtonClicked(object sender, EventArgs args)
        {
            AppPage.ShowEarlyStartActivityViewStatic();
        }

        internal void Update(DaltavioActivity activity)
        {
            // One minute is added so the countdown rounds up: 1h 30m 20s away shows 1 hour and 31
            // minutes rather than 30.
            TimeSpan ts = activity.StartTime.AddMinutes(1) - DateTime.Now;
            // Floor of total hours counts whole hours, including days; 26h 10m gives 26, and a
            // start already passed gives a negative number.
            int hours = (int)Math.Floor(ts.TotalHours);

            // ts.Minutes is only the minutes part of the span, 0 to 59 when the start is ahead, so
            // hours and minutes together make the full time.
            LabelNumHours.Text = hours.ToString();
            LabelNumMinutes.Text = ts.Minutes.ToString();

            // If there are 0 hours and no days left, hide the hours texts.
            if(hours < 1 && ts.Days == 0)
            {
                this.LabelNumHours.IsVisible = false;
                this.LabelHours.IsVisible = false;
            } else // Else show the hours.
            {
                this.LabelNumHours.IsVisible = true;
                this.LabelHours.IsVisible = true;

                // Set the correct word for "hour" and "hours"
                if (hours == 1 && ts.Days == 0)
                {
                    this.LabelHours.Text = this.hour;
                }
                else
                {
                    this.LabelHours.Text = this.hours;
                }
            }

            // If there is at least an hour and some minutes left, we show the "and".
            if(hours > 0 && ts.Minutes > 0)
            {
                LabelAnd.IsVisible = true;
            } else // Else, we don't show the "and".
            {
                LabelAnd.IsVisible = false;
            }

            // Set the correct word for "minute" and "minutes".
            if(ts.Minutes > 1)
            {
                LabelMinutes.Text = minutes;
            } else if(ts.Minutes == 1)
            {
                LabelMinutes.Text = minute;
            }

            // If there are 0 minutes and the total number of hours left larger than 0, hide minutes text.
            if (ts.Minutes == 0 && ts.TotalHours > 0)
            {
                this.LabelNumMinutes.IsVisible = false;
                this.LabelMinutes.IsVisible = false;
            } else // Else show minutes texts.
            {
                this.LabelNumMinutes.IsVisible = true;
                this.LabelMinutes.IsVisible = true;
            }

            // If hours are 0 and the number of minutes left are less than 2, the text "less than a minute" is shown.
            if(hours == 0 && ts.Minutes < 2)
            {
                this.LabelNumMinutes.IsVisible = false;
                this.LabelMinutes.Text = lessThanAMinute;
            }
        }

        /// <summary>
        /// Remove the labels when user logs out.
        /// </summary>
        public void OnLogout()
        {
            LabelAnd.Text = "";
            LabelHours.Text = "";
            LabelMinutes.Text = "";
            LabelNextActivityName.Text = "";
            LabelNumHours.Text = "";
            LabelNumMinutes.Text = "";
            StartActivityButton.IsVisible = false;
        }
    }
}
