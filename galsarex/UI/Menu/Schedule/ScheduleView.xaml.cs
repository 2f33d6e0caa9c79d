// ScheduleView.xaml.cs
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using common.Core;

using galsarex.translation;

namespace galsarex.UI.Menu.Schedule
{
	public partial class ScheduleView : ContentView
	{
        #region members
        /// <summary>
        /// Owning menu passed in by the constructor; this class only stores it and never reads it
        /// here.
        /// </summary>
        public MenuView MenuView;
        public ScheduleHeader ScheduleHeader;
        /// <summary>
        /// Set while placeholder items are being created or while ShowSchedule fills the list on
        /// the main thread. ShowScheduleForDate returns early while it is true, so an overlapping
        /// load is dropped rather than queued.
        /// </summary>
        bool currentlySettingUpSchedule = false;
        /// <summary>
        /// Number of activities from the most recent load. It is the target child count that
        /// InitiateCreatingScheduleItems and CreateScheduleItem build up to.
        /// </summary>
        int activityCount = 0;

        #endregion

        #region constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="menuView"></param>
        public ScheduleView(MenuView menuView)
        {
            this.MenuView = menuView;
            InitializeComponent();

            // Gives the scroll view a back-reference to this view.
            ScheduleScrollView.ScheduleView = this;
            LabelNoDaltavioPlans.Text = AppResource.Schedule_NoDaltavioPlans;

            #region scheduleHeader init
            // The header goes into ScheduleGrid at the top, not into ScheduleStackLayout, so the
            // schedule items scroll underneath it. That is why SetMargins pushes the first item
            // down by the header's expanded height.
            this.ScheduleHeader = new ScheduleHeader(this);
            this.ScheduleHeader.VerticalOptions = LayoutOptions.Start;
            ScheduleGrid.Children.Add(this.ScheduleHeader);

            ScheduleScrollView.Scrolled += (sender, e) =>
            {
                // Forwards the scroll offset so the header can react to scrolling.
                ScheduleHeader.OnScrolled(ScheduleScrollView.ScrollY);
            };
            #endregion

            #region focus events
            // when gets focus (always called after view has appeared) - can be used to stop animations when out of view.
            this.Focused += (sender, e) =>
            {
                System.Console.WriteLine("ScheduleView - Focused at " + DateTime.Now);
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Margins depend on header sizes that may only be final once the view is
                    // shown, so they are recomputed on every focus.
                    SetMargins();
                });
            };
            #endregion
        }

        #endregion

        #region public methods
        /// <summary>
        /// prepares screen with given date when user has changed the date
        /// usually refresh() is called afterwards
        /// </summary>
        public void PrepareDate(DateTime date)
        {
            // Only updates the header's dates and loads nothing. Refresh later reads the date back
            // through GetCurrentDate.
            ScheduleHeader.RefreshDates(date);
            ScheduleHeader.AdjustAlignments();
        }

        /// <summary>
        /// called when login is completed to set schedule back to today
        /// </summary>
        public void ShowToday()
        {
            // Today is taken from the locally held DaltavioSchedule in ShowScheduleForDate, so no
            // server request is made here.
            ScheduleHeader.RefreshDates(DateTime.Today);
            ShowScheduleForDate(DateTime.Today);
            ScheduleHeader.ExpandCompletely();
            ScheduleHeader.AdjustAlignments();

            // SetMargins returns false, so the timer runs it once after 50 ms, when the header has
            // re-laid out.
            Device.StartTimer(TimeSpan.FromMilliseconds(50), SetMargins);
        }

        /// <summary>
        /// public method to refresh the screen
        /// called for example when a new activity is received, or current activity is deleted or date is changed
        /// </summary>
        public void Refresh()
        {
            // The header is the single source of the displayed date, so Refresh always reloads
            // whatever date the header shows.
            DateTime currentDate = ScheduleHeader.GetCurrentDate();
            ShowScheduleForDate(currentDate);

            ScheduleHeader.AdjustAlignments();            

            // using a 50ms delay allows us to use the updated header width and datelabelwidth
            Device.StartTimer(TimeSpan.FromMilliseconds(50), SetMargins);
        }
        #endregion

        #region private methods

        #region show or hide items
        /// <summary>
        /// this method shows schedule for given date, loading the schedule from server if the date is not today
        /// </summary>
        /// <param name="date"></param>
        public async void ShowScheduleForDate(DateTime date)
        {
            // Any date other than today is fetched from the web API. That branch awaits, which is
            // why this is async and other calls can run before it continues.
            List<DaltavioActivity> activitiesList;
            if (date == DateTime.Today)
            {
                activitiesList = Phone.Instance.DaltavioSchedule.GetActivitiesForToday();
            }
            else
            {
                activitiesList = await Phone.Instance.WebApiManager.GetSchedule(date.Date, date.Date.AddDays(1), 5);

                // Another date chosen meanwhile has its own request, so this list is dropped.
                if (date.Date != ScheduleHeader.GetCurrentDate())
                    return;

                // A null result is treated as an empty day, so the "no plans" label is shown
                // instead of failing on Count.
                if (activitiesList == null)
                    activitiesList = new List<DaltavioActivity>();
            }

            if (currentlySettingUpSchedule)
            {
                System.Console.WriteLine("ScheduleView - Currently setting up schedule! Aborting schedule setup");
                return;
            }

            System.Console.WriteLine("ScheduleView - Activity count is " + activitiesList.Count);

            // When there are more activities than existing children, the view first grows its list
            // with empty placeholder items, one per timer tick. CreateScheduleItem then calls
            // Refresh, which runs this method again. This time the list is large enough, so it
            // falls through to ShowSchedule. For example, 3 activities and 1 child: after 500 ms
            // the 2nd item is added, after 25 ms the 3rd, after another 25 ms the flag clears and
            // Refresh reloads.
            this.activityCount = activitiesList.Count;

            if (activityCount > ScheduleStackLayout.Children.Count)
            {
                Device.StartTimer(TimeSpan.FromMilliseconds(500), InitiateCreatingScheduleItems);
            }
            else
            {
                ShowSchedule(activitiesList);
            }
        }

        private bool InitiateCreatingScheduleItems()
        {
            // The timer fires 500 ms after it was started, so the children may have changed in the
            // meantime. If there are already more children than needed, nothing is created.
            if (activityCount < ScheduleStackLayout.Children.Count)
            {
                return false;
            }
            else
            {
                // Raised before the main-thread work is queued, so a load arriving meanwhile is
                // rejected until CreateScheduleItem finishes.
                currentlySettingUpSchedule = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    ShowLoadingIndicator();

                    CreateScheduleItem();
                });

                // Returning false makes Device.StartTimer fire only once; the follow-up ticks are
                // scheduled by CreateScheduleItem itself.
                return false;
            }
        }

        private bool CreateScheduleItem()
        {
            System.Console.WriteLine("CreateScheduleItemCalled - Creating item number " + ScheduleStackLayout.Children.Count + " out of " + activityCount);
            if (activityCount > ScheduleStackLayout.Children.Count)
            {
                // Placeholder without an activity; ShowSchedule later fills it through
                // SetScheduleItem and Refresh.
                ScheduleItem item = new ScheduleItem(null, this);
                ScheduleStackLayout.Children.Add(item);

                // Items are added one per 25 ms tick rather than in one loop. Each tick schedules
                // the next until the child count reaches activityCount.
                Device.StartTimer(TimeSpan.FromMilliseconds(25), CreateScheduleItem);
            }
            else
            {
                // The flag must be cleared before Refresh, otherwise the reload would hit the
                // early return in ShowScheduleForDate.
                this.currentlySettingUpSchedule = false;
                this.Refresh();
            }

            return false;
        }

        private void ShowSchedule(List<DaltavioActivity> activities)
        {
            System.Console.WriteLine("ScheduleView - Show schedule called with " + activities.Count + " activities");
            Device.BeginInvokeOnMainThread(() =>
            {
                // With no activities, the loading indicator is hidden here; the loop and
                // ClearRemainingViews then hide every child.
                if(activities.Count == 0)
                {
                    HideLoadingIndicator();
                    LabelNoDaltavioPlans.IsVisible = true;
                }
                else
                {
                    LabelNoDaltavioPlans.IsVisible = false;
                }

                currentlySettingUpSchedule = true;
                int count = 0;

                #region add activities
                // Children are filled in order: the activity at index n goes into child n, reusing
                // an existing ScheduleItem when possible.
                foreach (DaltavioActivity activity in activities)
                {
                    SetScheduleItem(ScheduleStackLayout, count, activity);
                    count++;
                }

                SetupSidecars();
                #endregion

                // Children past the last filled index are hidden, not removed, so a later day with
                // more activities can reuse them.
                ClearRemainingViews(ScheduleStackLayout, count);

                SetMargins();

                // Fading runs after all items were refreshed with their new activities.
                FadeExpiredScheduleItems();

                HideLoadingIndicator();

                currentlySettingUpSchedule = false;
            });
        }

        /// <summary>
        /// sets margins between views
        /// </summary>
        private bool SetMargins()
        {
            double marginBottom = 20;
            // Top margin of the first item is the header's expanded height plus 20. For example,
            // an expanded height of 100 gives 120. If that sum is under 100, the fixed fallback
            // below is used instead.
            double marginTop = ScheduleHeader.ExpandedHeight + marginBottom;

            // hacky but OnSizeAllocate isn't called because app doesn't go through Mainpage layout.
            double marginTopBackup = 128.67 + marginBottom;
            // count and bottomCount are 1-based positions. bottomCount is the position of the last
            // visible child, so hidden trailing items are skipped when placing the bottom margin.
            int count = 1;
            int bottomCount = 1;

            // Children are read and changed on the main thread, so the loop runs inside
            // BeginInvokeOnMainThread.
            Device.BeginInvokeOnMainThread(() =>
            {
                // find the last element that's visible to give correct margin to it
                for (int i = ScheduleStackLayout.Children.Count - 1; i >= 0; i--)
                {
                    if (ScheduleStackLayout.Children[i].IsVisible)
                    {
                        bottomCount = i + 1;
                        break;
                    }
                }

                foreach (View view in ScheduleStackLayout.Children)
                {
                    // first element also gets margin at top
                    if (count == 1)
                    {
                        if (marginTop < 100)
                        {
                            // Margins are assigned only when they differ, which avoids needless
                            // layout passes. Each assignment replaces the whole Thickness, so the
                            // first item gets only a top margin and the last only a bottom one.
                            // When a single item is visible, it takes the first branch and gets no
                            // bottom margin.
                            if(view.Margin.Top != marginTopBackup)
                                view.Margin = new Thickness(0, marginTopBackup, 0, 0);
                        }
                        else
                        {
                            if (view.Margin.Top != marginTop)
                            view.Margin = new Thickness(0, marginTop, 0, 0);
                        }
                    }
                    else if (count == bottomCount)
                    {
                        if(view.Margin.Bottom != 50)
                            view.Margin = new Thickness(0, 0, 0, marginBottom);
                    }
                    else
                    {
                        if (view.Margin.Top != 0 || view.Margin.Bottom != 0)
                            view.Margin = new Thickness(0, 0, 0, 0);
                    }

                    count++;
                }
            });

            // Returns false so it runs once when started through Device.StartTimer in ShowToday
            // and Refresh.
            return false;
        }
        #endregion

        #region show hide loading
        public void ShowLoadingIndicator()
        {
            LoadingIndicatorView.IsVisible = true;
            LoadingIndicator.IsVisible = true;
            LoadingIndicator.IsRunning = true;
            LabelNoDaltavioPlans.IsVisible = false;

            // Items are hidden while loading. ClearRemainingViews makes the needed ones visible
            // again once ShowSchedule has filled them.
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem item = view as ScheduleItem;
                if (item != null)
                    item.IsVisible = false;
            }
        }

        private void HideLoadingIndicator()
        {
            LoadingIndicatorView.IsVisible = false;
            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;
        }

        #endregion

        #region setup sidecars

        private void SetupSidecars()
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem item = view as ScheduleItem;
                if (item != null)
                    item.InitializeSidecar();
            }
        }
        #endregion

        #region helpers for setting up the schedule cells
        private void SetScheduleItem(StackLayout columnView, int count, DaltavioActivity activity)
        {
            // The exact type is compared, so an existing child is reused only if it is exactly a
            // ScheduleItem. Otherwise a new item is appended at the end of the list.
            if (columnView.Children.Count > count && columnView.Children[count].GetType() == typeof(ScheduleItem))
            {
                ScheduleItem item = columnView.Children[count] as ScheduleItem;
                item.Refresh(activity);
            }
            else
            {
                ScheduleItem item = new ScheduleItem(activity, this);
                columnView.Children.Add(item);
            }
        }

        private void ClearRemainingViews(StackLayout stackLayout, int count)
        {
            System.Console.WriteLine("ScheduleView - Clear remaining cells called with count value " + count);
            // Walks backwards from the last child down to index count. A count of 0 hides every
            // child.
            for (int i = stackLayout.Children.Count - 1; i >= count; i--)
            {
                stackLayout.Children[i].IsVisible = false;
            }

            // reset all cells as visible so that user touches work again
            for (int i = 0; i < count; i++)
            {
                // Guards the case where fewer children exist than count.
                if (stackLayout.Children.Count > i)
                    stackLayout.Children[i].IsVisible = true;
            }
        }
        #endregion

        #region fade expired items
        private void FadeExpiredScheduleItems()
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem item = view as ScheduleItem;
                if (item != null)
                    item.FadeIfExpired();
            }
        }
        #endregion

        #region schedule item related

        internal void UpdateExistingScheduleItem(DaltavioActivity activity)
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem scheduleItem = view as ScheduleItem;
                // Matches by ActivityId and refreshes every matching item, not only the first.
                // Items without an activity, such as placeholders, are skipped.
                if (scheduleItem != null && scheduleItem.Activity != null && activity != null && scheduleItem.Activity.ActivityId.Equals(activity.ActivityId))
                {
                    scheduleItem.Refresh(activity);
                }
            }
        }

        public int CurrentShownScheduleItemsCount()
        {
            int count = 0;
            foreach (View view in ScheduleStackLayout.Children)
            {
                // Counts every visible child, whether or not it is a ScheduleItem.
                if (view.IsVisible)
                    count++;
            }

            return count;
        }


        internal void DeleteExistingScheduleItem(ScheduleItem item)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // When the first item is removed, the next one inherits the header-sized top
                // margin at once, so the list does not jump up under the header. SetMargins then
                // recomputes all margins.
                if (item == ScheduleStackLayout.Children[0] && ScheduleStackLayout.Children.Count > 1)
                {
                    double marginBottom = 20;
                    double marginTop = ScheduleHeader.ExpandedHeight + marginBottom;
                    ScheduleStackLayout.Children[1].Margin = new Thickness(0, marginTop, 0, 0);
                    ScheduleStackLayout.Children.Remove(item);
                }
                else
                {
                    ScheduleStackLayout.Children.Remove(item);
                }

                SetMargins();
            });
        }

        /// <summary>
        /// update the schedule current item
        /// </summary>
        /// <param name="currentActivity"></param>
        internal void UpdateCurrentActivityScheduleItem(DaltavioActivity currentActivity)
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem scheduleItem = view as ScheduleItem;
                // Stops at the first item whose activity has the same ActivityId.
                if (scheduleItem != null && scheduleItem.Activity != null && scheduleItem.Activity.ActivityId.Equals(currentActivity.ActivityId))
                {
                    scheduleItem.UpdateViewAsCurrent(currentActivity);
                    break;
                }
            }
        }

        public void HideAllSidecars()
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                ScheduleItem scheduleItem = view as ScheduleItem;
                if (scheduleItem != null)
                {
                    scheduleItem.HideSidecar(false);
                }
            }
        }

        #endregion

        public void AdjustTextAlignments()
        {
            ScheduleHeader.AdjustAlignments();
        }

        public void OnLogout()
        {
            foreach (View view in ScheduleStackLayout.Children)
            {
                // Only hides the children and keeps them for reuse; ShowToday rebuilds the visible
                // list after the next login.
                view.IsVisible = false;
            }
        }

        #endregion
    }
}
