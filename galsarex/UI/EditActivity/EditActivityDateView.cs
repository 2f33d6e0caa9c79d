/*
 * Draws a one-week date strip for editing an activity: weekday initials, day numbers, a header
 * naming the shown day, and markers for the shown day and today. The hidden DummyDatePicker holds
 * the selected date. Picker selection, day taps, the iPhone popup and the week arrows each end in
 * the parameterless RefreshDates, which redraws everything from the startDate and shownDate
 * fields. RefreshDates(DateTime) snaps a date back to its Monday before storing it. Markers are
 * image children placed in DateButtonsGrid behind the weekday labels and are cleared on every
 * redraw.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using galsarex.Tools;
using galsarex.translation;
using Xamarin.Forms;

namespace galsarex.UI.EditActivity
{
    public partial class EditActivityDateView : ContentView
    {
        /// <summary>
        /// Label owned by the caller; each redraw writes the picker's date into it, so it tracks
        /// the selection outside this view.
        /// </summary>
        Label startDateLabel;
        EditActivityView editActivityView;

        /// <summary>
        /// Day shown in the first column; RefreshDates(DateTime) sets it to a Monday, and the arrow
        /// buttons move it in whole weeks.
        /// </summary>
        DateTime startDate;
        /// <summary>
        /// Day the header describes and the grey marker highlights; it can lie outside the
        /// displayed week after the arrow buttons move startDate.
        /// </summary>
        DateTime shownDate;

        /// <summary>
        /// The weekday initials are set once here, while the day numbers and markers are rebuilt by
        /// RefreshDates; the view opens on the week containing today.
        /// </summary>
        public EditActivityDateView(EditActivityView editActivityView, Label startDateLabel)
        {
            this.editActivityView = editActivityView;
            this.startDateLabel = startDateLabel;

            InitializeComponent();

            DateTime currentDate = DateTime.Now;
            SetupDateLabels();

            DummyDatePicker.DateSelected += (sender, args) =>
            {
                DateTime selectedDate = DummyDatePicker.Date;

                editActivityView.AdjustTextAlignments();
                // The picker's date becomes the shown date, and the week is recomputed around it,
                // so picking a date in another week jumps to that week.
                RefreshDates(selectedDate);
            };

            RefreshDates(DateTime.Today);
        }

		void SetupDateLabels(){
		
			// Takes only the first character of each resource day name as the column initial, so
			// an empty resource string would throw here.
			Weekdate1Label.Text = AppResource.General_Day_Monday[0].ToString();
			Weekdate2Label.Text = AppResource.General_Day_Tuesday[0].ToString();
			Weekdate3Label.Text = AppResource.General_Day_Wednesday[0].ToString();
			Weekdate4Label.Text = AppResource.General_Day_Thursday[0].ToString();
			Weekdate5Label.Text = AppResource.General_Day_Friday[0].ToString();
			Weekdate6Label.Text = AppResource.General_Day_Saturday[0].ToString();
			Weekdate7Label.Text = AppResource.General_Day_Sunday[0].ToString();
		
		}

        /// <summary>
        /// Finds the Monday of shownDate's week by subtracting its distance from Monday: a Thursday
        /// moves back 3 days, a Sunday back 6, so weeks run Monday to Sunday.
        /// </summary>
        public void RefreshDates(DateTime shownDate)
        {
            DateTime date = DateTime.MinValue;

            // AddDays throws when the result leaves the DateTime range, so dates within a week of
            // either end are refused here before any week arithmetic runs and the view keeps its
            // previous state.
            if (shownDate < DateTime.MinValue.AddDays(7) || shownDate > DateTime.MaxValue.AddDays(-7))
            {
                Console.WriteLine("ScheduleHeader - RefreshDate aborted as week cannot be shown properly");
                return;
            }

            if (shownDate.DayOfWeek == DayOfWeek.Monday)
                date = shownDate;

            if (shownDate.DayOfWeek == DayOfWeek.Tuesday)
                date = shownDate.AddDays(-1);

            if (shownDate.DayOfWeek == DayOfWeek.Wednesday)
                date = shownDate.AddDays(-2);

            if (shownDate.DayOfWeek == DayOfWeek.Thursday)
                date = shownDate.AddDays(-3);

            if (shownDate.DayOfWeek == DayOfWeek.Friday)
                date = shownDate.AddDays(-4);

            if (shownDate.DayOfWeek == DayOfWeek.Saturday)
                date = shownDate.AddDays(-5);

            if (shownDate.DayOfWeek == DayOfWeek.Sunday)
                date = shownDate.AddDays(-6);

            RefreshDates(date, shownDate);
        }

        /// <summary>
        /// Stores both dates and redraws; callers choose the first column directly, so startDate
        /// need not be a Monday when set this way.
        /// </summary>
        public void RefreshDates(DateTime startDate, DateTime shownDate)
        {
            this.startDate = startDate;
            this.shownDate = shownDate;

            RefreshDates();
        }

        /// <summary>
        /// Redraw order matters: colors and fonts are reset and every marker image removed before
        /// the shown-day and today markers are applied, so no marker from an earlier week survives.
        /// </summary>
        void RefreshDates()
        {
           // Keeps the picker in step with shownDate, so GetCurrentSelectedDate and the external
           // label on the next line report the shown day.
           DummyDatePicker.Date = shownDate;

            startDateLabel.Text = StringFormatters.DateToString(GetCurrentSelectedDate());

            Weekdate1Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate2Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate3Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate4Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate5Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate6Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate7Label.TextColor = Color.FromHex("#A7A7A7");

            // Only the day of the month is shown, so a week crossing a month end reads, for
            // example, 29 30 31 1 2 3 4.
            Date1Label.Text = startDate.Day.ToString();
            Date2Label.Text = startDate.AddDays(1).Day.ToString();
            Date3Label.Text = startDate.AddDays(2).Day.ToString();
            Date4Label.Text = startDate.AddDays(3).Day.ToString();
            Date5Label.Text = startDate.AddDays(4).Day.ToString();
            Date6Label.Text = startDate.AddDays(5).Day.ToString();
            Date7Label.Text = startDate.AddDays(6).Day.ToString();

            RefreshHeaderLabels();
            RemoveBalls();

            // The grey marker is only used for a shown day other than today; today's column is
            // handled by CurrentDate below, which draws the blue marker instead when today is
            // shown.
            if (shownDate != DateTime.Today)
            {
                // Weekday label N sits in grid column N + 2, so the columns passed here run 3 to
                // 9; at most one of these seven tests can match.
                if (startDate == shownDate)
                    OtherDateSelected(Weekdate1Label, 3);

                if (startDate.AddDays(1) == shownDate)
                    OtherDateSelected(Weekdate2Label, 4);

                if (startDate.AddDays(2) == shownDate)
                    OtherDateSelected(Weekdate3Label, 5);

                if (startDate.AddDays(3) == shownDate)
                    OtherDateSelected(Weekdate4Label, 6);

                if (startDate.AddDays(4) == shownDate)
                    OtherDateSelected(Weekdate5Label, 7);

                if (startDate.AddDays(5) == shownDate)
                    OtherDateSelected(Weekdate6Label, 8);

                if (startDate.AddDays(6) == shownDate)
                    OtherDateSelected(Weekdate7Label, 9);
            }

            Date1Label.FontAttributes = FontAttributes.None;
            Date2Label.FontAttributes = FontAttributes.None;
            Date3Label.FontAttributes = FontAttributes.None;
            Date4Label.FontAttributes = FontAttributes.None;
            Date5Label.FontAttributes = FontAttributes.None;
            Date6Label.FontAttributes = FontAttributes.None;
            Date7Label.FontAttributes = FontAttributes.None;

            // Today's column is marked whether or not it is the shown day; a week not containing
            // today gets no today marker.
            if (startDate == DateTime.Today)
                CurrentDate(Weekdate1Label, Date1Label, 3);

            if (startDate.AddDays(1) == DateTime.Today)
                CurrentDate(Weekdate2Label, Date2Label, 4);

            if (startDate.AddDays(2) == DateTime.Today)
                CurrentDate(Weekdate3Label, Date3Label, 5);

            if (startDate.AddDays(3) == DateTime.Today)
                CurrentDate(Weekdate4Label, Date4Label, 6);

            if (startDate.AddDays(4) == DateTime.Today)
                CurrentDate(Weekdate5Label, Date5Label, 7);

            if (startDate.AddDays(5) == DateTime.Today)
                CurrentDate(Weekdate6Label, Date6Label, 8);

            if (startDate.AddDays(6) == DateTime.Today)
                CurrentDate(Weekdate7Label, Date7Label, 9);
        }

        /// <summary>
        /// Removes the label, adds the marker image at the label's column in row 0, then adds the
        /// label back, so the label comes after the image among the grid's children and is laid out
        /// over it; the label keeps its earlier row and column.
        /// </summary>
        void OtherDateSelected(Label label, int column)
        {
            DaltavioImage img = new DaltavioImage();
            img.Source = "ButtonIcons/button_darkgrey_ball.png";
            DateButtonsGrid.Children.Remove(label);
            DateButtonsGrid.Children.Add(img, column, 0);

            label.TextColor = Color.White;
            DateButtonsGrid.Children.Add(label);
        }

        /// <summary>
        /// When today is also the shown day it gets the blue marker with white text; otherwise only
        /// its weekday text is colored; in both cases its day number is made bold.
        /// </summary>
        void CurrentDate(Label weekday, Label date, int column)
        {
            if (DateTime.Today == shownDate)
            {
                DateButtonsGrid.Children.Remove(weekday);

                DaltavioImage img = new DaltavioImage();
                img.Source = "ButtonIcons/button_blue_ball.png";
                DateButtonsGrid.Children.Add(img, column, 0);

                DateButtonsGrid.Children.Add(weekday);
                weekday.TextColor = Color.White;
            }
            else
            {
                weekday.TextColor = Color.FromHex("#428DFF");
            }

            date.FontAttributes = FontAttributes.Bold;
        }

        /// <summary>
        /// Collects first and removes afterwards because removing from Children while enumerating
        /// it would throw; every DaltavioImage child of the grid is removed, not only markers added
        /// by this class.
        /// </summary>
        void RemoveBalls()
        {
            List<DaltavioImage> imagesToRemove = new List<DaltavioImage>();

            foreach (View child in DateButtonsGrid.Children)
            {
                DaltavioImage img = child as DaltavioImage;
                if (img != null)
                    imagesToRemove.Add(img);
            }

            foreach (DaltavioImage img in imagesToRemove)
            {
                DateButtonsGrid.Children.Remove(img);
            }
        }

        void CurrentDateSelected(Label weekday, Label date)
        {
            weekday.TextColor = Color.FromHex("#428DFF");
            date.FontAttributes = FontAttributes.Bold;
        }

        /// <summary>
        /// Builds the header as an optional lowercased today prefix, then "day. month year / week
        /// N", for example the 5th of March gives "5. " followed by the March resource text, the
        /// year, and the ISO week number.
        /// </summary>
        void RefreshHeaderLabels()
        {
            string text = "";

            if (shownDate == DateTime.Today)
                text += AppResource.General_Today.ToLower() + " ";

            text += shownDate.Day.ToString() + ". ";

            if (shownDate.Month == 1)
                text += AppResource.General_Month_January;
            if (shownDate.Month == 2)
                text += AppResource.General_Month_February;
            if (shownDate.Month == 3)
                text += AppResource.General_Month_March;
            if (shownDate.Month == 4)
                text += AppResource.General_Month_April;
            if (shownDate.Month == 5)
                text += AppResource.General_Month_May;
            if (shownDate.Month == 6)
                text += AppResource.General_Month_June;
            if (shownDate.Month == 7)
                text += AppResource.General_Month_July;
            if (shownDate.Month == 8)
                text += AppResource.General_Month_August;
            if (shownDate.Month == 9)
                text += AppResource.General_Month_September;
            if (shownDate.Month == 10)
                text += AppResource.General_Month_October;
            if (shownDate.Month == 11)
                text += AppResource.General_Month_November;
            if (shownDate.Month == 12)
                text += AppResource.General_Month_December;

            text += " " + shownDate.Year + " / " + AppResource.General_Week + " " + GetIso8601WeekOfYear(shownDate).ToString();

            // The second header line carries the full day name from the resources, while the
            // weekday columns only show its first letter.
            if (shownDate.DayOfWeek == DayOfWeek.Monday)
                Header2Label.Text = AppResource.General_Day_Monday;
            if (shownDate.DayOfWeek == DayOfWeek.Tuesday)
                Header2Label.Text = AppResource.General_Day_Tuesday;
            if (shownDate.DayOfWeek == DayOfWeek.Wednesday)
                Header2Label.Text = AppResource.General_Day_Wednesday;
            if (shownDate.DayOfWeek == DayOfWeek.Thursday)
                Header2Label.Text = AppResource.General_Day_Thursday;
            if (shownDate.DayOfWeek == DayOfWeek.Friday)
                Header2Label.Text = AppResource.General_Day_Friday;
            if (shownDate.DayOfWeek == DayOfWeek.Saturday)
                Header2Label.Text = AppResource.General_Day_Saturday;
            if (shownDate.DayOfWeek == DayOfWeek.Sunday)
                Header2Label.Text = AppResource.General_Day_Sunday;

            Header3Label.Text = text;
        }

        /// <summary>
        /// Returns the largest of its arguments; an empty argument list makes Max throw.
        /// </summary>
        int Max(params int[] values)
        {
            return values.Max();
        }

        /// <summary>
        /// Returns an empty string on iPhone; elsewhere two spaces plus n more, so n = 3 gives five
        /// spaces.
        /// </summary>
        string Spacing(int n)
        {
            if (Phone.Instance.IsIPhone())
                return "";

            string spacing = "  ";
            for (int i = 0; i < n; i++)
            {
                spacing += " ";
            }

            return spacing;
        }

        /// <summary>
        /// Monday to Wednesday are moved three days forward to the Thursday to Saturday of the same
        /// week, because the calendar's FirstFourDayWeek rule can number those early days
        /// differently from ISO 8601 around a year boundary; Thursday to Sunday already agree with
        /// ISO numbering.
        /// </summary>
        public int GetIso8601WeekOfYear(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// Each tap handler sets shownDate to its column's day within the current week, pushes it
        /// to the picker, then redraws; if setting the picker raises DateSelected, the
        /// constructor's handler also redraws, around a recomputed Monday.
        /// </summary>
        void OnDate1Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate;
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate2Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(1);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate3Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(2);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate4Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(3);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate5Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(4);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate6Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(5);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDate7Tapped(System.Object sender, EventArgs args)
        {
            shownDate = startDate.AddDays(6);
            OnDateSelected(shownDate);
            RefreshDates();
        }

        void OnDateSelected(DateTime date)
        {
            DummyDatePicker.Date = date;
        }

        /// <summary>
        /// On iPhone the popup's callback pushes the chosen date to the picker and redraws from the
        /// stored fields; elsewhere the hidden picker is focused, and its DateSelected handler
        /// refreshes once a date is picked.
        /// </summary>
        void OnDateViewTapped(System.Object sender, EventArgs args)
        {
            if (Phone.Instance.IsIPhone())
            {
                DatePickerPopup.LaunchDatePickerDialogue((DateTime selectedDate) =>
                                                         {
                    OnDateSelected(selectedDate);
                    RefreshDates();
                });
            }
            else
            {
                DummyDatePicker.Focus();
            }
        }

        /// <summary>
        /// Moves the displayed week back by seven days without changing shownDate, so the header
        /// still names the shown day; the bound keeps the next seven AddDays calls in range.
        /// </summary>
        void OnLeftButtonTapped(System.Object sender, EventArgs args)
        {
            if (startDate > DateTime.MinValue.AddDays(7))
            {
                startDate = startDate.AddDays(-7);
                RefreshDates();
            }
        }

        /// <summary>
        /// Moves the displayed week forward by seven days under the same rule as the left button,
        /// stopping within a week of DateTime.MaxValue.
        /// </summary>
        void OnRightButtonTapped(System.Object sender, EventArgs args)
        {
            if (startDate < DateTime.MaxValue.AddDays(-7))
            {
                startDate = startDate.AddDays(7);
                RefreshDates();
            }
        }

        /// <summary>
        /// Only writes a log line; tapping the grid changes no state.
        /// </summary>
        void OnGridTapped(System.Object sender, EventArgs args)
        {
            Console.WriteLine("ScheduleHeader - On grid tapped");
        }

        /// <summary>
        /// Reads the picker rather than shownDate; RefreshDates keeps the two equal, but the iPhone
        /// popup path sets the picker first.
        /// </summary>
        public DateTime GetCurrentSelectedDate()
        {
            return DummyDatePicker.Date;
        }

        /// <summary>
        /// Does nothing on Android; on other devices each header, weekday and day label is
        /// adjusted, then the view is redrawn so markers and colors are applied again.
        /// </summary>
        public void AdjustTextAlignments()
        {
            if (Phone.Instance.type == common.CurrentDevice.Type.Android)
                return;

            TextAlignmentHandler.AdjustLabelAlignment(Header2Label);
            TextAlignmentHandler.AdjustLabelAlignment(Header3Label);

            TextAlignmentHandler.AdjustLabelAlignment(Weekdate1Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate2Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate3Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate4Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate5Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate6Label);
            TextAlignmentHandler.AdjustLabelAlignment(Weekdate7Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date1Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date2Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date3Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date4Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date5Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date6Label);
            TextAlignmentHandler.AdjustLabelAlignment(Date7Label);

            RefreshDates();
        }

        /// <summary>
        /// Makes the label fill its cell and centers its text both ways.
        /// </summary>
        void SetCenteredTextAllignment(Label label)
        {
            label.HorizontalOptions = LayoutOptions.Fill;
            label.VerticalOptions = LayoutOptions.Fill;
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
        }
    }
}
