/*
 * Shows one schedule activity as a horizontally scrolling row. The row holds a frame with
 * duration, title and description, and for the current activity also the time left and a progress
 * bar. To its right sits a delete-and-edit panel, shown when AdminManager reports an admin user,
 * which is revealed by swiping. Refresh sets the activity and picks the expanded or compressed
 * layout, and taps toggle it. After a touch is released, a 50 ms timer polls ScrollX until it
 * stops changing and then snaps the panel open or shut; deletion shrinks the content before
 * ScheduleView removes the row.
 */
using System;
using System.Diagnostics;
using galsarex.UI.Menu;
using galsarex.Core;
using common.Core;
using galsarex.translation;
using Xamarin.Forms.Xaml;
using common.Tools;
using galsarex.UI.Menu.Schedule;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.PlatformConfiguration;

namespace galsarex.UI.Menu.Schedule
{
	[XamlCompilation (XamlCompilationOptions.Skip)]	
	public partial class ScheduleItem : DaltavioScheduleItemScrollView
	{
		/// <summary>
		/// Null marks an unused row: Refresh hides it, and the image, fade, delete and edit paths
		/// check for null before using it.
		/// </summary>
		internal DaltavioActivity Activity = null;
		public ScheduleView scheduleView;
		/// <summary>
		/// Written only by ExpandView and CompressView, so it always matches which description
		/// label is visible.
		/// </summary>
		bool isExpanded = false;

		/// <summary>
		/// Built lazily by InitializeSidecar; OnReleased and ShowSidecar read its Width, so
		/// InitializeSidecar must have run before a swipe is released.
		/// </summary>
		DaltavioFrameView sidecarFrame;

		/// <summary>
		/// True while a release poll is running, so a second release does not start another timer.
		/// </summary>
		bool onReleaseCurrentlyValidated = false;
		/// <summary>
		/// ScrollX at the previous poll tick; a difference of zero means scrolling has stopped.
		/// </summary>
		double scrollPreviousX;

		internal ScheduleItem(DaltavioActivity activity, ScheduleView scheduleView)
		{
			this.scheduleView = scheduleView;

			InitializeComponent ();
			Refresh (activity);
				
			LabelActivitDescriptionOneLine.LineCount = 1;

			// The main page may not be laid out yet, so SetFrameWidth is retried every 250 ms
			// until it returns false.
			Device.StartTimer (TimeSpan.FromMilliseconds(250), SetFrameWidth);

			this.ScheduleItem = this;

		}

		bool SetFrameWidth(){
			if (Application.Current.MainPage == null) {
				return true;
			}

			// A width under 10 is treated as not yet measured, and the timer keeps running.
			if (Application.Current.MainPage.Width < 10) {
				return true;
			}

			// For example, a 400-wide page gives a 362 request with a 10 left margin.
			FrameItem.WidthRequest = Application.Current.MainPage.Width - 38;
			FrameItem.Margin = new Thickness(10, 0, 0, 0);
			return false;
		}
			

		/// <summary>
		/// With a non-null activity the row fills labels and icon; a current activity is expanded
		/// with time left and progress, and any other is compressed, which hides both.
		/// </summary>
		internal new void Refresh(DaltavioActivity activity)
		{
			Activity = activity;
			if (Activity == null) {
				CompressView ();
				this.IsVisible = false;
				return;
			}
			RefreshLabels ();
			RefreshImage ();
			if (activity.IsCurrent(Phone.Instance)) {
				ExpandView ();
				UpdateViewAsCurrent (activity);
			} else {
				CompressView ();
			}
		}

		void RefreshLabels()
		{
			LabelActivityDuration.Text = TimeFormatter.ActivityDurationToString (Activity, Phone.Instance);
			LabelActivityDuration.AndroidBold = true;

			LabelActivityName.Text = Activity.Title;
			LabelActivitDescriptionOneLine.Text = Activity.Description;
			LabelActivitDescriptionFull.Text = Activity.Description;
		}	

		void RefreshImage()
		{
			if (Activity == null) {
				IconGrid.ShowDefaultIcon ();
				return;
			}

			IconGrid.SoftUpdate (Activity);
			return;

		}

		/// <summary>
		/// Half opacity for an expired activity; full opacity otherwise, including when there is no
		/// activity.
		/// </summary>
		public void FadeIfExpired()
		{
			if (Activity != null && Activity.IsExpired (Phone.Instance)) {
				FadeItem ();
				return;
			}
			BrigthenItem ();
		}

		public void FadeItem()
		{
			FrameViewContentStack.Opacity = 0.50;
		}

		public void BrigthenItem()
		{
			FrameViewContentStack.Opacity = 1;
		}
			

		void OnTapped(object sender, EventArgs e)
		{
			// ExpandView and CompressView keep isExpanded, so a tap flips what Refresh showed too.
			if (!isExpanded) {
				ExpandView ();
				Console.WriteLine ("ScheduleItem - Expanding frame with activity " + Activity.Title);
			} else {
				Console.WriteLine ("ScheduleItem - Compressing frame with activity " + Activity.Title);
				CompressView ();
			}
		}


		public void CompressView()
		{
			isExpanded = false;
			LabelActivitDescriptionOneLine.IsVisible = true;
			LabelActivitDescriptionFull.IsVisible = false;
			LabelActivityTimeLeft.IsVisible = false;
			ProgressBar.IsVisible = false;
		}

		/// <summary>
		/// Does not reshow the time-left label or progress bar; only UpdateViewAsCurrent does, so
		/// tapping a compressed current row expands the text alone.
		/// </summary>
		public void ExpandView()
		{
			isExpanded = true;
			LabelActivitDescriptionFull.IsVisible = true;
			LabelActivitDescriptionOneLine.IsVisible = false;
		}

		internal void UpdateViewAsCurrent(DaltavioActivity currentActivity)
		{
			LabelActivityTimeLeft.IsVisible = true;
			ProgressBar.IsVisible = true;

			UpdateTimeLeft (currentActivity);

			UpdateProgressBar (currentActivity);
		}

		void UpdateTimeLeft(DaltavioActivity activity)
		{
			string time = TimeFormatter.FormatTimeSpan (activity.EndTime, AppResource.General_Hour, AppResource.General_Hours, AppResource.General_Minute, AppResource.General_Minutes, "", "");
			time += " " + AppResource.CurrentActivity_Left;

			LabelActivityTimeLeft.Text = time;
			LabelActivityTimeLeft.HorizontalOptions = LayoutOptions.End;
		}

		void UpdateProgressBar(DaltavioActivity activity)
		{
			// Xamarin's ProgressBar takes a fraction from 0 to 1.
			ProgressBar.Progress = (double)TimeFormatter.ProgressForActivity (activity, Phone.Instance);
		}

		/// <summary>
		/// A repeat call just refreshes visibility from the admin check. The grid's star weights 1,
		/// 50, 2, 50 and 1 give each button column 50/104 of the width and the separator 2/104.
		/// </summary>
		public async void InitializeSidecar()
		{
			if (sidecarFrame != null) {
				sidecarFrame.IsVisible = AdminManager.Instance().IsAdminUser();
				return;
			}
			sidecarFrame = new DaltavioFrameView();
			sidecarFrame.Padding = new Thickness(5, 5, 10, 10);
			sidecarFrame.HeightRequest = 70;
			sidecarFrame.WidthRequest = 160;
			sidecarFrame.Margin = new Thickness(0, 0, 16, 0);

			Grid layout = new Grid ();
			layout.ColumnSpacing = 1;
			layout.RowSpacing = 0;
			var cols = new ColumnDefinitionCollection();
			cols.Add(new ColumnDefinition {
				Width = new GridLength(1, GridUnitType.Star)
			});
			cols.Add(new ColumnDefinition {
				Width = new GridLength(50, GridUnitType.Star)
			});
			cols.Add(new ColumnDefinition {
				Width = new GridLength(2, GridUnitType.Star)
			});
			cols.Add(new ColumnDefinition {
				Width = new GridLength(50, GridUnitType.Star)
			});
			cols.Add(new ColumnDefinition {
				Width = new GridLength(1, GridUnitType.Star)
			});
			layout.ColumnDefinitions = cols;

			StackLayout stackDelete = new StackLayout ();
			stackDelete.VerticalOptions = LayoutOptions.Center;
			stackDelete.HeightRequest = 70;

			StackLayout stackEdit = new StackLayout ();
			stackEdit.VerticalOptions = LayoutOptions.Center;
			stackEdit.HeightRequest = 70;

			var iconDeleteImage = new Image ();
			iconDeleteImage.Margin = new Thickness (0, 5, 0, 0);
			iconDeleteImage.HeightRequest = 40;
			iconDeleteImage.WidthRequest = 40;
			iconDeleteImage.Source = "ButtonIcons/button_delete_activity.png";

			var iconEditImage = new Image ();
			iconEditImage.Margin = new Thickness (0, 5, 0, 0);
			iconEditImage.HeightRequest = 40;
			iconEditImage.WidthRequest = 40;
			iconEditImage.Source = "ButtonIcons/button_edit_activity.png";

			DaltavioLabelLight deleteLabel = new DaltavioLabelLight ();
			deleteLabel.FontSize = 12;
			deleteLabel.TextColor = Xamarin.Forms.Color.FromHex ("#404040");
			deleteLabel.Text = AppResource.Phone_ScheduleItem_Delete;
			deleteLabel.VerticalTextAlignment = TextAlignment.Center;
			deleteLabel.HorizontalTextAlignment = TextAlignment.Center;
			deleteLabel.HorizontalOptions = LayoutOptions.Center;

			DaltavioLabelLight editLabel = new DaltavioLabelLight ();
			editLabel.FontSize = 12;
			editLabel.TextColor = Xamarin.Forms.Color.FromHex ("#404040");
			editLabel.Text = AppResource.Phone_ScheduleItem_Edit;
			editLabel.VerticalTextAlignment = TextAlignment.Center;
			editLabel.HorizontalTextAlignment = TextAlignment.Center;
			editLabel.HorizontalOptions = LayoutOptions.Center;

			TapGestureRecognizer deleteTapper = new TapGestureRecognizer();
			deleteTapper.Tapped += ((sender, e) => OnDeleteActivityClicked());
			iconDeleteImage.GestureRecognizers.Add(deleteTapper);

			TapGestureRecognizer editTapper = new TapGestureRecognizer();
			editTapper.Tapped += ((sender, e) => OnEditActivityClicked());
			iconEditImage.GestureRecognizers.Add (editTapper);

			stackDelete.Children.Add (iconDeleteImage);
			stackDelete.Children.Add (deleteLabel);

			stackEdit.Children.Add (iconEditImage);
			stackEdit.Children.Add (editLabel);

			BoxView separator = new BoxView ();
			separator.VerticalOptions = LayoutOptions.Fill;
			separator.HorizontalOptions = LayoutOptions.Center;
			separator.WidthRequest = 1;
			separator.Color = Color.FromHex ("#F6F6F4");
			separator.Margin = new Thickness (0, 7, 0, 7);

			// Columns 1, 2 and 3 hold delete, separator and edit, leaving the narrow outer columns
			// empty as padding.
			layout.Children.Add (stackDelete, 1, 0);
			layout.Children.Add (separator, 2, 0);
			layout.Children.Add (stackEdit, 3, 0);

			// Starts the panel fully transparent. The scroll handler then fades it to ScrollX/100,
			// so 50 pixels of swipe gives 0.5 opacity and 100 gives 1.
			await sidecarFrame.FadeTo (0, 250);
			sidecarFrame.Content = layout;
			this.ScheduleItem = this;
			this.Scrolled += (sender, e) => {
				sidecarFrame.FadeTo(ScrollX/100, 250);
			};

			// The panel is added while hidden, and then its visibility is set from the admin
			// check.
			sidecarFrame.IsVisible = false;
			ScheduleItemStackLayout.Children.Add (sidecarFrame);
			sidecarFrame.IsVisible = AdminManager.Instance ().IsAdminUser ();
		}
			
		public void HideSidecar(bool animated)
		{
			// Already closed, so no scroll is issued.
			if (ScrollX == 0) {
				return;
			}
			ScrollToAsync(0, 0, animated);
		}

		public void ShowSidecar(bool animated)
		{
			// Targets the panel width plus 100, past the panel's right edge.
			ScrollToAsync(sidecarFrame.Width+100, 0, animated);
		}

		public void OnTouchReleased(){
			ScheduleItemStackLayout.Children.Add (FrameItem);
			Console.WriteLine ("OnTouchReleased");
			if (onReleaseCurrentlyValidated) {
				return;
			}
			// The poll runs OnReleased every 50 ms until it returns false.
			Device.StartTimer (TimeSpan.FromMilliseconds (50), OnReleased);

		}

		/// <summary>
		/// Example with a 160-wide panel: ticks reading 120, 90, 90 continue while distance is 30,
		/// then stop at 0. Since 90 &gt; 80, the panel snaps open; at 70 it would close. The first
		/// tick compares against the value left from the previous gesture.
		/// </summary>
		bool OnReleased(){
			onReleaseCurrentlyValidated = true;
			var distance = Math.Abs (ScrollX - scrollPreviousX);
			scrollPreviousX = ScrollX;
			// still scrolling?
			if (distance > 0) {
				return true; 
			} 

			if (ScrollX > sidecarFrame.Width / 2) {
				ShowSidecar(false);
			} else {
				HideSidecar(false);
			}

			onReleaseCurrentlyValidated = false;
			// no more scrolling. We're done
			return false; 
		}

		/// <summary>
		/// A single activity is deleted directly. A repeating one asks the user whether to delete
		/// just this occurrence (first option) or all repeats (second option).
		/// </summary>
		async void OnDeleteActivityClicked()
		{
			Console.WriteLine ("ScheduleItem - On delete activity clicked");
			if (Activity == null) {
				return;
			}

			bool deleted;
			if (!Activity.IsRepeating()) {
				deleted = await AdminManager.Instance().DeleteDaltavioActivity(Activity, deleteRepeats: false);
				if (deleted) {
					InitiateDeleteAnitmation();
				}

				return;
			}

			string title = AppResource.Phone_DeleteRepeating_Header;
			string[] options = {
				AppResource.Phone_DeleteRepeating_Option_One,
				AppResource.Phone_DeleteRepeating_Option_Two
			};

			// AdjustTextAlignments on ScheduleView is called both before and after the action
			// sheet is shown.
			scheduleView.AdjustTextAlignments ();
			string choice = await Xamarin.Forms.Application.Current.MainPage.DisplayActionSheet(title, 
				AppResource.General_Cancel, null, options);
			scheduleView.AdjustTextAlignments ();

			// Cancel returns its own text, which matches neither option, so nothing is deleted.
			if (choice == null || (choice != options [0] && choice != options [1])) {
				return;
			}

			bool deleteAll = false;
			if (choice == options [0]) {
				deleteAll = false;
			} else {
				deleteAll = true;
			}
			deleted = await AdminManager.Instance().DeleteDaltavioActivity(Activity, deleteAll);
			if (deleted) {
				InitiateDeleteAnitmation();
			}
		}

		double heightStart;
		/// <summary>
		/// Pins HeightRequest to the current height so the row keeps its size while the content
		/// scales to zero over 250 ms. The activity is captured so the later check can tell whether
		/// the row was refilled.
		/// </summary>
		void InitiateDeleteAnitmation(){
			heightStart = Height;
			HeightRequest = heightStart;
			ScheduleItemStackLayout.ScaleTo (0, 250);
			DaltavioActivity deleted = Activity;
			Device.BeginInvokeOnMainThread (() => {
				Device.StartTimer (TimeSpan.FromMilliseconds (250), () => DeleteViewWithoutAnimation (deleted));
			});
	
		}

		/// <summary>
		/// Each tick cuts HeightRequest by a tenth of the start height (80 drops by 8). Once Height
		/// reaches zero, the row is removed and the timer stops.
		/// </summary>
		bool OnDeleteAnimation(){
			if (Height <= 0) {
				scheduleView.DeleteExistingScheduleItem (this);
				return false;
			}
			HeightRequest -= heightStart/10;
			return true;
		}

		/// <summary>
		/// A sync that answered within the 250 ms has already refilled the rows by position; this
		/// row then shows another activity and stays, at full size.
		/// </summary>
		bool DeleteViewWithoutAnimation(DaltavioActivity deleted){
			// Undoes the shrink: scale back to 1, and -1 returns HeightRequest to Xamarin's
			// default sizing. Returning false makes the timer fire once.
			if (Activity != deleted) {
				ScheduleItemStackLayout.Scale = 1;
				HeightRequest = -1;
				return false;
			}
			scheduleView.DeleteExistingScheduleItem (this);
			return false;
		}

		void OnEditActivityClicked()
		{
			// Editing is handed to the menu view, which receives the activity itself.
			if (Activity != null) {
				scheduleView.MenuView.OnEditActivityViewTapped (Activity);
			}
		}

	}
}
