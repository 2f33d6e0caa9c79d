/*
 * Draws a collapsible week header for a schedule screen: a row of seven day-letter and day-number
 * cells starting on Monday, a line with the selected weekday name, and a line with the full date
 * and ISO week number. The user picks a date by tapping a cell, paging by week, or opening a date
 * picker. Each pick is passed to the owning ScheduleView to load that day's schedule. All drawing
 * goes through the parameterless RefreshDates, which reads the shared startDate and shownDate
 * fields, so callers must set those fields first. Scrolling in the schedule shrinks the header
 * toward CompressedHeight and fades out the date row; a tap on a compressed header only expands it
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using galsarex.translation;
using galsarex.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Menu.Schedule
{
    public partial class ScheduleHeader : ContentView
    {
        /// <summary>
        /// Owner that receives every date choice, through ShowLoadingIndicator followed by
        /// ShowScheduleForDate.
        /// </summary>
        private ScheduleView scheduleView;

        /// <summary>
        /// Full laid-out height, captured once by SetHeights. It stays 0 until layout has happened,
        /// and the tap handlers compare it with Height to decide whether the header is expanded.
        /// </summary>
        public double ExpandedHeight;
        /// <summary>
        /// Height with the date row hidden: the expanded height minus DateButtonsGrid's height and
        /// bottom margin. CompressBy never requests less than this.
        /// </summary>
        public double CompressedHeight;

        /// <summary>
        /// Monday of the displayed week. The week buttons move it by seven days without changing
        /// shownDate.
        /// </summary>
        private DateTime startDate;
        /// <summary>
        /// Day the header text and the schedule refer to. It need not fall inside the displayed
        /// week after paging.
        /// </summary>
        private DateTime shownDate;

        /// <summary>
        /// Last clamped scroll offset from OnScrolled, used to turn absolute offsets into deltas.
        /// </summary>
        private double y_prev;

        /// <summary>
        /// Android API level that selects the alignment path: below it, labels are centered through
        /// HorizontalOptions; at or above it, AdjustAlignments passes them to TextAlignmentHandler.
        /// </summary>
        private int DeviceAPIThreshhold = 25;
        
        public ScheduleHeader(ScheduleView scheduleView)
        {
            this.scheduleView = scheduleView;

            InitializeComponent();

            // Pushes the weekday header further down on iPhones, by 40 on models with a curved top
            // and 25 otherwise.
            if (Phone.Instance.IsIPhone())
            {
                if (Phone.Instance.HasCurvedTop)
                {
                    Header2Label.Margin = new Thickness(0, 40, 0, 0);
                }
                else
                {
                    Header2Label.Margin = new Thickness(0, 25, 0, 0);
                }
            }
            
            // Heights can only be read after layout, so this polls every 50 ms until SetHeights
            // returns false.
            Device.StartTimer(TimeSpan.FromMilliseconds(50), SetHeights);

            SetupDateLabels();

            // Re-runs the alignment pass after the hidden picker loses focus.
            DummyDatePicker.Unfocused += new EventHandler<FocusEventArgs>((sender, e) =>{

                AdjustAlignments();
            });

            // Fires after the hidden picker changes date. RefreshDates(date) recomputes the Monday
            // of that date's week, so picking a day from another week also moves the row.
            DummyDatePicker.DateSelected += new EventHandler<DateChangedEventArgs>((sender, e) =>
            {
                var date = DummyDatePicker.Date;

                OnDateSelected(date);

                RefreshDates(date);
            });

            // Opens on the current week with today selected.
            RefreshDates(DateTime.Today);

            SetLabelsCentered();
        }

        /// <summary>
        /// On Android with an API level below the threshold, centers every header, date and weekday
        /// label. Newer Android versions and iPhones keep the XAML alignment here.
        /// </summary>
        private void SetLabelsCentered()
        {
            Console.WriteLine("ScheduleHeader - Android device api is " + Phone.Instance.AndroidDeviceAPI);

            if (Phone.Instance.IsAndroid())
            {
                if (Phone.Instance.AndroidDeviceAPI < DeviceAPIThreshhold)
                {
                    Header2Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Header3Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;

                    Date1Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date2Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date3Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date4Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date5Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date6Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Date7Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;

                    Weekdate1Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate2Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate3Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate4Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate5Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate6Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                    Weekdate7Label.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
                }
            }
        }

        /// <summary>
        /// Skipped on iPhone and on Android below the threshold, where SetLabelsCentered already
        /// handled alignment. Otherwise the adjustments are queued on the main thread so they can
        /// be triggered from event callbacks.
        /// </summary>
        public void AdjustAlignments()
        {
            if (Phone.Instance.IsIPhone())
            {
                return;
            }

            if (Phone.Instance.AndroidDeviceAPI < DeviceAPIThreshhold)
            {
                return;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                TextAlignmentHandler.AdjustLabelAlignment(Header2Label);
                TextAlignmentHandler.AdjustLabelAlignment(Header3Label);
                
                TextAlignmentHandler.AdjustLabelAlignment(Date1Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date2Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date3Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date4Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date5Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date6Label);
                TextAlignmentHandler.AdjustLabelAlignment(Date7Label);

                TextAlignmentHandler.AdjustLabelAlignment(Weekdate1Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate2Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate3Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate4Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate5Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate6Label);
                TextAlignmentHandler.AdjustLabelAlignment(Weekdate7Label);
            });
        }
        
        /// <summary>
        /// Each weekday cell shows only the first character of the localized day name, in
        /// Monday-to-Sunday order to match a week that starts on Monday.
        /// </summary>
        private void SetupDateLabels()
        {
            Weekdate1Label.Text = AppResource.General_Day_Monday[0].ToString();
            Weekdate2Label.Text = AppResource.General_Day_Tuesday[0].ToString();
            Weekdate3Label.Text = AppResource.General_Day_Wednesday[0].ToString();
            Weekdate4Label.Text = AppResource.General_Day_Thursday[0].ToString();
            Weekdate5Label.Text = AppResource.General_Day_Friday[0].ToString();
            Weekdate6Label.Text = AppResource.General_Day_Saturday[0].ToString();
            Weekdate7Label.Text = AppResource.General_Day_Sunday[0].ToString();
        }

        /// <summary>
        /// Finds the Monday of shownDate's week and draws that week. For a Thursday, startDate is
        /// shownDate minus 3; for a Sunday it is minus 6. Dates within seven days of
        /// DateTime.MinValue or DateTime.MaxValue are rejected, so the later AddDays calls stay
        /// inside the DateTime range.
        /// </summary>
        public void RefreshDates(DateTime shownDate)
        {
            var startDate = DateTime.MinValue;
            
            if (shownDate < DateTime.MinValue.AddDays(7) || shownDate > DateTime.MaxValue.AddDays(-7))
            {
                Console.WriteLine("ScheduleHeader - RefreshDate aborted as week cannot be shown properly");

                return;
            }

            if (shownDate.DayOfWeek == DayOfWeek.Monday)
            {
                startDate = shownDate;
            }

            if (shownDate.DayOfWeek == DayOfWeek.Tuesday)
            {
                startDate = shownDate.AddDays(-1);
            }

            if (shownDate.DayOfWeek == DayOfWeek.Wednesday)
            {
                startDate = shownDate.AddDays(-2);
            }

            if (shownDate.DayOfWeek == DayOfWeek.Thursday)
            {
                startDate = shownDate.AddDays(-3);
            }

            if (shownDate.DayOfWeek == DayOfWeek.Friday)
            {
                startDate = shownDate.AddDays(-4);
            }

            if (shownDate.DayOfWeek == DayOfWeek.Saturday)
            {
                startDate = shownDate.AddDays(-5);
            }

            if (shownDate.DayOfWeek == DayOfWeek.Sunday)
            {
                startDate = shownDate.AddDays(-6);
            }

            RefreshDates(startDate, shownDate);
        }

        /// <summary>
        /// Stores both dates, syncs the hidden picker, and then redraws. startDate is taken as
        /// given and is not checked to be a Monday.
        /// </summary>
        public void RefreshDates(DateTime startDate, DateTime shownDate)
        {
            this.startDate = startDate;
            this.shownDate = shownDate;

            DummyDatePicker.Date = shownDate;

            RefreshDates();
        }

        /// <summary>
        /// Redraws the whole row. The order matters: colors and bold are reset and old ball images
        /// are removed first, then the selected-day ball is added, then today is highlighted last.
        /// A cell that is both shown and today therefore ends up styled by CurrentDate.
        /// </summary>
        private void RefreshDates()
        {
            // Resets every weekday letter to the default grey before the selected and current days
            // are recolored below.
            Weekdate1Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate2Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate3Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate4Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate5Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate6Label.TextColor = Color.FromHex("#A7A7A7");
            Weekdate7Label.TextColor = Color.FromHex("#A7A7A7");

            // Day-of-month numbers for the seven cells. Month rollover is handled by AddDays, so a
            // week can read, for example, 29, 30, 31, 1, 2, 3, 4.
            Date1Label.Text = startDate.Day.ToString();
            Date2Label.Text = startDate.AddDays(1).Day.ToString();
            Date3Label.Text = startDate.AddDays(2).Day.ToString();
            Date4Label.Text = startDate.AddDays(3).Day.ToString();
            Date5Label.Text = startDate.AddDays(4).Day.ToString();
            Date6Label.Text = startDate.AddDays(5).Day.ToString();
            Date7Label.Text = startDate.AddDays(6).Day.ToString();

            RefreshHeaderLabels();

            // Clears all ball images from the previous draw before new ones are added.
            RemoveBalls();

            // A dark grey ball marks the shown day only when it is not today; today's marker is
            // added by CurrentDate instead. Grid columns 3 to 9 belong to Monday through Sunday.
            if (shownDate != DateTime.Today)
            {
                if (startDate == shownDate)
                {
                    OtherDateSelected(Weekdate1Label, 3);
                }
                if (startDate.AddDays(1) == shownDate)
                {
                    OtherDateSelected(Weekdate2Label, 4);
                }
                if (startDate.AddDays(2) == shownDate)
                {
                    OtherDateSelected(Weekdate3Label, 5);
                }
                if (startDate.AddDays(3) == shownDate)
                {
                    OtherDateSelected(Weekdate4Label, 6);
                }
                if (startDate.AddDays(4) == shownDate)
                {
                    OtherDateSelected(Weekdate5Label, 7);
                }
                if (startDate.AddDays(5) == shownDate)
                {
                    OtherDateSelected(Weekdate6Label, 8);
                }
                if (startDate.AddDays(6) == shownDate)
                {
                    OtherDateSelected(Weekdate7Label, 9);
                }
            }

            Date1Label.FontAttributes = FontAttributes.None;
            Date2Label.FontAttributes = FontAttributes.None;
            Date3Label.FontAttributes = FontAttributes.None;
            Date4Label.FontAttributes = FontAttributes.None;
            Date5Label.FontAttributes = FontAttributes.None;
            Date6Label.FontAttributes = FontAttributes.None;
            Date7Label.FontAttributes = FontAttributes.None;

            // Today gets bold day numbers and a blue marker, but only when it falls inside the
            // displayed week.
            if (startDate == DateTime.Today)
            {
                CurrentDate(Weekdate1Label, Date1Label, 3);
            }

            if (startDate.AddDays(1) == DateTime.Today)
            {
                CurrentDate(Weekdate2Label, Date2Label, 4);
            }

            if (startDate.AddDays(2) == DateTime.Today)
            {
                CurrentDate(Weekdate3Label, Date3Label, 5);
            }

            if (startDate.AddDays(3) == DateTime.Today)
            {
                CurrentDate(Weekdate4Label, Date4Label, 6);
            }

            if (startDate.AddDays(4) == DateTime.Today)
            {
                CurrentDate(Weekdate5Label, Date5Label, 7);
            }

            if (startDate.AddDays(5) == DateTime.Today)
            {
                CurrentDate(Weekdate6Label, Date6Label, 8);
            }

            if (startDate.AddDays(6) == DateTime.Today)
            {
                CurrentDate(Weekdate7Label, Date7Label, 9);
            }
        }

        /// <summary>
        /// Places a dark grey ball in the given grid column, row 0. The label is removed and added
        /// again so that it sits above the new image in the child order.
        /// </summary>
        private void OtherDateSelected(Label label, int column)
        {
            var imageBall = new DaltavioImage();

            imageBall.Source = "ButtonIcons/button_darkgrey_ball.png";

            DateButtonsGrid.Children.Remove(label);

            DateButtonsGrid.Children.Add(imageBall, column, 0);
            label.TextColor = Color.White;

            DateButtonsGrid.Children.Add(label);
        }

        /// <summary>
        /// When today is also the shown date, it gets a blue ball with white text, re-added above
        /// the ball as in OtherDateSelected. Otherwise only the weekday letter turns blue. In both
        /// cases the day number becomes bold.
        /// </summary>
        private void CurrentDate(Label weekday, Label date, int column)
        {
            if (DateTime.Today == shownDate)
            {
                DateButtonsGrid.Children.Remove(weekday);

                var imageBall = new DaltavioImage();

                imageBall.Source = "ButtonIcons/button_blue_ball.png";

                DateButtonsGrid.Children.Add(imageBall, column, 0);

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
        /// Removal happens after the loop because changing Children while iterating over it would
        /// invalidate the enumeration.
        /// </summary>
        private void RemoveBalls()
        {
            var toBeRemoved = new List<DaltavioImage>();

            foreach (var child in DateButtonsGrid.Children)
            {
                var ball = child as DaltavioImage;

                if (ball != null)
                {
                    toBeRemoved.Add(ball);
                }
            }

            foreach (var remove in toBeRemoved)
            {
                DateButtonsGrid.Children.Remove(remove);
            }
        }

        private void CurrentDateSelected(Label weekday, Label date)
        {
            weekday.TextColor = Color.FromHex("#428DFF");

            date.FontAttributes = FontAttributes.Bold;
        }

        /// <summary>
        /// Builds the date line as an optional lowercase "today" word, then "&lt;day&gt;. &lt;month
        /// name&gt; &lt;year&gt; / &lt;week word&gt; &lt;ISO week&gt;". Then it sets the weekday
        /// line to the full localized name of shownDate's day.
        /// </summary>
        private void RefreshHeaderLabels()
        {
            string chosenDate = "";

            if (shownDate == DateTime.Today)
            {
                chosenDate += AppResource.General_Today.ToLower() + " ";
            }

            chosenDate += shownDate.Day.ToString() + ". ";


            if (shownDate.Month == 1) chosenDate += AppResource.General_Month_January;
            if (shownDate.Month == 2) chosenDate += AppResource.General_Month_February;
            if (shownDate.Month == 3) chosenDate += AppResource.General_Month_March;
            if (shownDate.Month == 4) chosenDate += AppResource.General_Month_April;
            if (shownDate.Month == 5) chosenDate += AppResource.General_Month_May;
            if (shownDate.Month == 6) chosenDate += AppResource.General_Month_June;
            if (shownDate.Month == 7) chosenDate += AppResource.General_Month_July;
            if (shownDate.Month == 8) chosenDate += AppResource.General_Month_August;
            if (shownDate.Month == 9) chosenDate += AppResource.General_Month_September;
            if (shownDate.Month == 10) chosenDate += AppResource.General_Month_October;
            if (shownDate.Month == 11) chosenDate += AppResource.General_Month_November;
            if (shownDate.Month == 12) chosenDate += AppResource.General_Month_December;

            // The year is the calendar year of shownDate. Near New Year it can differ from the
            // year that the ISO week number belongs to.
            chosenDate += " " + shownDate.Year + " / " +
                AppResource.General_Week + " " + GetIso8601WeekOfYear(shownDate);

            if (Phone.Instance.IsAndroid())
            {
                // On Android the date line gets six spaces of padding on each side.
                Header3Label.Text = "      " + chosenDate + "      ";
            }
            else
            {
                Header3Label.Text = chosenDate;
            }

            // Longest localized day name, used to pad shorter names so the weekday line keeps a
            // similar width. For example, if the longest name has 9 characters and the shown one
            // has 6, Spacing(3) puts 5 spaces on each side.
            int maxDayNameLength = Max(AppResource.General_Day_Monday.Length,
                AppResource.General_Day_Tuesday.Length,
                AppResource.General_Day_Wednesday.Length,
                AppResource.General_Day_Thursday.Length,
                AppResource.General_Day_Friday.Length,
                AppResource.General_Day_Saturday.Length,
                AppResource.General_Day_Sunday.Length);

            if (shownDate.DayOfWeek == DayOfWeek.Monday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Monday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Monday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Tuesday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Tuesday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Tuesday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Wednesday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Wednesday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Wednesday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Thursday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Thursday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Thursday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Friday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Friday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Friday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Saturday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Saturday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Saturday + spaces;
            }
            if (shownDate.DayOfWeek == DayOfWeek.Sunday)
            {
                var spaces = Spacing(maxDayNameLength - AppResource.General_Day_Sunday.Length);

                Header2Label.Text = spaces + AppResource.General_Day_Sunday + spaces;
            }
        }

        private int Max(params int[] values)
        {
            return values.Max();
        }

        /// <summary>
        /// Returns two spaces plus n more, so n = 0 still gives a two-space pad. On iPhone it
        /// always returns an empty string, so no padding is added there.
        /// </summary>
        private string Spacing(int n)
        {
            if (Phone.Instance.IsIPhone()) // Don't do this on iOS
            {
                return "";
            }

            string s = "  ";

            for (var i = 0; i < n; i++)
            {
                s += " ";
            }

            return s;
        }

        /// <summary>
        /// Calendar.GetWeekOfYear with FirstFourDayWeek and Monday can disagree with ISO 8601 for
        /// Monday to Wednesday near the end of a year. Moving those days to the Thursday of the
        /// same week gives the ISO number, because the Thursday decides which year owns the week.
        /// For example, a late-December Monday whose Thursday falls in January gets week 1, not 53.
        /// </summary>
        public int GetIso8601WeekOfYear(DateTime time)
        {
            var day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);

            if (day >= DayOfWeek.Monday && day <= DayOfWeek.Wednesday)
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }
        
        /// <summary>
        /// All seven cell handlers follow the same rule: a tap on a compressed header only expands
        /// it. Otherwise the cell's date becomes shownDate, the schedule is reloaded, and the row
        /// is redrawn.
        /// </summary>
        private void OnDate1Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate;

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate2Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(1);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate3Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(2);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate4Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(3);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate5Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(4);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate6Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(5);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        private void OnDate7Tapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            shownDate = startDate.AddDays(6);

            OnDateSelected(shownDate);

            RefreshDates();
        }

        /// <summary>
        /// Keeps the hidden picker in line with the chosen date, so GetCurrentDate returns it, and
        /// then asks the owner to show the loading indicator and load that day's schedule.
        /// </summary>
        private void OnDateSelected(DateTime date)
        {
            DummyDatePicker.Date = date;

            scheduleView.ShowLoadingIndicator();

            scheduleView.ShowScheduleForDate(date);
        }

        /// <summary>
        /// Pages one week back without changing shownDate or reloading the schedule. The selection
        /// ball reappears only if shownDate lies in the new week. At the DateTime.MinValue end the
        /// tap does nothing.
        /// </summary>
        private void OnLeftButtonTapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            if (startDate > DateTime.MinValue.AddDays(7))
            {
                startDate = startDate.AddDays(-7);
                RefreshDates();
                return;
            }
        }

        /// <summary>
        /// Pages one week forward, with the same rules as the left button. At the DateTime.MaxValue
        /// end the tap does nothing.
        /// </summary>
        private void OnRightButtonTapped(object sender, EventArgs args)
        {
            if (!IsFullyExpanded())
            {
                ExpandCompletely();

                return;
            }

            if (startDate < DateTime.MaxValue.AddDays(-7))
            {
                startDate = startDate.AddDays(7);
                RefreshDates();
                return;
            }
        }

        private void OnGridTapped(object sender, EventArgs args)
        {
            Console.WriteLine("ScheduleHeader - On grid tapped");
        }

        /// <summary>
        /// Compares the current height with the stored full height exactly. Before SetHeights runs,
        /// ExpandedHeight is 0, so this returns false.
        /// </summary>
        private bool IsFullyExpanded()
        {
            return ExpandedHeight == this.Height;
        }
        
        /// <summary>
        /// When expanded, a tap opens a date picker: a popup with a callback on iPhone, or,
        /// elsewhere, focus on the hidden picker, whose DateSelected handler in the constructor
        /// does the reload. When compressed, the tap only expands the header.
        /// </summary>
        private void OnHeaderTapped(object sender, EventArgs args)
        {
            Console.WriteLine("ScheduleHeader - On header tapped");

            if (IsFullyExpanded())
            {
                Console.WriteLine("ScheduleHeader - On header tapped. Expanded");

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
            else
            {
                ExpandCompletely();
            }
        }

        /// <summary>
        /// Timer callback: returning true keeps polling while Height is still -1, the value before
        /// layout. For example, with Height 150, grid height 50 and bottom margin 10, it stores 150
        /// and 90, then returns false to stop the timer.
        /// </summary>
        private bool SetHeights()
        {
            if (this.Height == -1)
            {
                return true;
            }

            ExpandedHeight = this.Height;
            CompressedHeight = this.Height - DateButtonsGrid.Height - DateButtonsGrid.Margin.Bottom;

            Console.WriteLine("ScheduleHeader - Expanded height is " + ExpandedHeight + " and compressed height is " + CompressedHeight);

            return false;
        }

        /// <summary>
        /// Receives the schedule's scroll offset, with negative overscroll clamped to 0. Scrolling
        /// from 20 to 35 gives a delta of 15 and compresses the header by 15; scrolling back gives
        /// -15 and expands it. The fade is recomputed on every call, even when the delta is 0.
        /// </summary>
        public void OnScrolled(double y)
        {
            if (y < 0)
            {
                y = 0;
            }

            double delta_y = y - y_prev;

            y_prev = y;
        
            if (delta_y > 0)
            {
                CompressBy(delta_y);
            }

            if (delta_y < 0)
            {
                ExpandBy(delta_y);
            }

            FadeView();
        }

        /// <summary>
        /// Shrinks by the scroll delta but never below CompressedHeight. It does nothing if the new
        /// height equals the current request.
        /// </summary>
        private void CompressBy(double y)
        {
            double new_height = this.Height - y;
            if (new_height == this.HeightRequest)
            {
                return;
            }

            if (new_height < CompressedHeight)
            {
                this.HeightRequest = CompressedHeight;
            }
            else
            {
                this.HeightRequest = new_height;
            }
        }

        /// <summary>
        /// y is negative here, so subtracting it increases the height, capped at ExpandedHeight.
        /// </summary>
        private void ExpandBy(double y)
        {
            double newHeight = this.Height - y;
            if (newHeight == this.HeightRequest)
            {
                return;
            }

            if (newHeight > ExpandedHeight)
            {
                this.HeightRequest = ExpandedHeight;
            }
            else
            {
                this.HeightRequest = newHeight;
            }
        }

        /// <summary>
        /// Fades the date row over the 15 units below ExpandedHeight minus 10. With ExpandedHeight
        /// 120 the fade runs from 95 to 110, so a height of 102.5 gives opacity 0.5. At 95 or below
        /// the row is hidden; at 110 or above it is fully opaque.
        /// </summary>
        private void FadeView()
        {
            double endPoint = ExpandedHeight - 10;
            double startPoint = (endPoint - 15);

            // Until a scroll has set HeightRequest it is -1, and the laid-out Height is used.
            double opacityPercentange = ((this.HeightRequest < 0 ? this.Height : this.HeightRequest) - startPoint) / (endPoint - startPoint);

            if (opacityPercentange <= 0)
            {
                opacityPercentange = 0;
                DateButtonsGrid.IsVisible = false;
            }

            if (opacityPercentange > 0)
            {
                DateButtonsGrid.IsVisible = true;
            }

            if (opacityPercentange > 1)
            {
                opacityPercentange = 1;
            }

            DateButtonsGrid.Opacity = opacityPercentange;
        }

        /// <summary>
        /// Requests the full height only once it is known, since ExpandedHeight is 0 before
        /// SetHeights has run. The date row is shown right away, without waiting for the next
        /// scroll.
        /// </summary>
        public void ExpandCompletely()
        {
            if (10 < ExpandedHeight)
            {
                this.HeightRequest = ExpandedHeight;
            }

            DateButtonsGrid.Opacity = 1;
            DateButtonsGrid.IsVisible = true;
        }

        /// <summary>
        /// Returns the hidden picker's date, which OnDateSelected and RefreshDates(startDate,
        /// shownDate) keep equal to the last chosen day.
        /// </summary>
        public DateTime GetCurrentDate()
        {
            return DummyDatePicker.Date;
        }
    }
}
