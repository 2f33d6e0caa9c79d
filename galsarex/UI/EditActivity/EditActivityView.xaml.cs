/*
 * Hosts the form that creates a new activity or edits an existing one: title, description, date,
 * start and end time, repeat rule, icon, colour and the early start and end switches. The menu
 * view builds one instance, which is kept in a static field, and opens it through
 * LaunchAddActivityEditor or LaunchUpdateActivityEditor. These methods fill the controls and set
 * addingActivity or updatingActivity. That flag then decides whether the OK button creates a new
 * activity or writes the edits back. The icon and colour pages call back into OnIconPicked,
 * OnIconCreated and OnColorPicked. Saving goes to AdminManager on background tasks.
 */
using System;
using System.Globalization;
using galsarex.UI;
using System.Threading.Tasks;

using common.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using galsarex.Core;
using galsarex.UI.Banner;
using common.Tools;
using galsarex.Tools;

namespace galsarex.UI.EditActivity
{
	public partial class EditActivityView : ContentView
	{
		// Reference to MenuView
		private readonly Menu.MenuView menuView;

		/// <summary>
		/// Child view that owns the selected date. It is built with StartDateLabel so it can write
		/// the date text, and GetStartDateTime and GetEndDateTime add the picker times to its date.
		/// </summary>
		private readonly EditActivityDateView editActivityDateView;

		/// <summary>
		/// Filled in the background by UpdateProfileSettings. It may still be null when an editor
		/// opens, so the launch methods and CreateNewActivity fall back to fixed defaults.
		/// </summary>
		private ProfileSettings profileSettings;

		/// <summary>
		/// The most recently constructed view, read by GetInstance and the static Android back
		/// handler.
		/// </summary>
		private static EditActivityView instance;

		/// <summary>
		/// This is static, shared state. It is cleared while the icon or colour pages are open, and
		/// set again when they return a choice or AppPage appears again with the editor shown.
		/// </summary>
		public static bool EditActivityShown = false;

		/// <summary>
		/// Exactly one of these two flags is true after a launch method runs. OnOkButtonClicked
		/// checks them to choose between creating and updating.
		/// </summary>
		private bool addingActivity;
		private bool updatingActivity;

		/// <summary>
		/// The activity passed to LaunchUpdateActivityEditor. It is changed in place when the user
		/// confirms the edit.
		/// </summary>
		private DaltavioActivity updatedActivity;

		private string currentChosenIconId;
		/// <summary>
		/// Colour state: 0 means the default, 1 means no colour was picked, and any other value is
		/// an RGB integer parsed from hex in OnColorPicked.
		/// </summary>
		private int progressBarColor;

		/// <summary>
		/// The repeat rule the activity had when the update editor opened. UpdateActivityAsync uses
		/// it to decide whether to ask about following repeats.
		/// </summary>
		private DaltavioActivity.RepeatSettings previousRepeatSetting;

		private DaltavioActivity.RepeatSettings repeatSettings;

		/// <summary>
		/// Returns the last constructed view, or null with a logged error if none has been built
		/// yet.
		/// </summary>
		public static EditActivityView GetInstance()
		{
			if (instance == null)
			{
				Console.WriteLine("EditActivityiew - >> ERROR << - Get Instance returned null!");
			}
			return instance;
		}

		/// <summary>
		/// Always set together with currentChosenIconId, whenever an icon is chosen or loaded.
		/// </summary>
		private string actualShownIconId = "";

		internal EditActivityView(Menu.MenuView menuView)
		{
			this.menuView = menuView;
			
			// Registered before the UI is built so the static handlers can reach this view as soon
			// as it exists.
			instance = this;

			DateTime t1 = DateTime.Now;

			InitializeComponent();

			// On iPhone the top grid is pushed down further when the screen has a curved top, 40
			// units instead of 25.
			if (Phone.Instance.IsIPhone())
			{
				if (Phone.Instance.HasCurvedTop)
				{
					TopGrid.Margin = new Thickness(0, 40, 0, 0);
				}
				else
				{
					TopGrid.Margin = new Thickness(0, 25, 0, 0);
				}
				ShadowBottomImage.Margin = 2;
			}
			ShadowBottomImage.Borderless = true;

			t1 = DateTime.Now;
			// The date view is inserted into DateViewGrid in code, not declared in XAML.
			editActivityDateView = new EditActivityDateView(this, StartDateLabel);
			DateViewGrid.Children.Add(editActivityDateView);
			
			// Times are only committed when a picker loses focus. UpdateStartTime and
			// UpdateEndTime skip their work while their picker still has focus.
			StartTimePicker.Unfocused += (sender, e) =>
			{
				Console.WriteLine("EditActivityView - StartTimePicker unfocused ");
				AdjustTextAlignments();

				UpdateStartTime(StartTimePicker.Time);
			};

			EndTimePicker.Unfocused += (sender, e) =>
			{
				Console.WriteLine("EditActivityView - EndTimePicker unfocused");
				AdjustTextAlignments();
				
				UpdateEndTime(EndTimePicker.Time);
			};

			// The title and description frames turn blue while their field is focused and turn
			// grey again when it loses focus.
			ActivityTitleEntry.Focused += (sender, e) =>
			{
				ActivityTitleFrame.BorderColor = Color.FromHex("#428DFF");
			};

			ActivityTitleEntry.Unfocused += (sender, e) =>
			{
				ActivityTitleFrame.BorderColor = Color.LightGray;
			};

			ActivityDescriptionEditor.Focused += (sender, e) =>
			{
				ActivityDescriptionFrame.BorderColor = Color.FromHex("#428DFF");
			};
			
			ActivityDescriptionEditor.Unfocused += (sender, e) =>
			{
				ActivityDescriptionFrame.BorderColor = Color.LightGray;
			};

			// Starts the profile fetch early so that profileSettings is usually ready before the
			// first editor opens.
			UpdateProfileSettings();
			SetupLabels();


			// Icon categories are refreshed off the UI thread, so the constructor does not wait
			// for them.
			Task.Run(() =>
			{
				IconNavigation.HttpCategory.RefreshCategories();
			});
		}

		/// <summary>
		/// Fire and forget: the task assigns profileSettings when the fetch finishes, and the
		/// caller does not wait for it.
		/// </summary>
		private void UpdateProfileSettings()
		{
			Task.Run(async () =>
			{
				// Update ProfileSeetings
				profileSettings = await Phone.Instance.ProfileManager.GetCurrentProfileSettings();
				return profileSettings;
			});
		}

		private void SetupLabels()
		{
			StartLabel.Text = translation.AppResource.Phone_EditActivity_Start;
			EndLabel.Text = translation.AppResource.Phone_EditActivity_End;

			CanStartEarlyLabel.Text = translation.AppResource.Phone_EditActivity_CanStartEarly;
			CanEndEarlyLabel.Text = translation.AppResource.Phone_EditActivity_CanEndEarly;

			ActivityTitleEntry.Placeholder = translation.AppResource.Phone_EditActivity_TitleHint;
			RepeatingLabel.Text = translation.AppResource.Phone_EditActivity_Repeats;

			ActivityDescriptionEditor.Placeholder = translation.AppResource.Phone_EditActivity_DescriptionHint;
			ChooseIconLabel.Text = translation.AppResource.Phone_EditActivity_ChooseIcon;
		}

		/// <summary>
		/// Runs on the main thread, so it can be called from picker events and dialog
		/// continuations. Each label named here, plus the child date view, gets its alignment set
		/// again.
		/// </summary>
		public void AdjustTextAlignments()
		{
			Device.BeginInvokeOnMainThread(() =>
			{

				Tools.TextAlignmentHandler.AdjustLabelAlignment(HeaderLabel);
				Tools.TextAlignmentHandler.AdjustLabelAlignment(StartDateLabel);
				Tools.TextAlignmentHandler.AdjustLabelAlignment(EndDurationLabel);
				Tools.TextAlignmentHandler.AdjustLabelAlignment(RepeatSettingLabel);
				editActivityDateView.AdjustTextAlignments();
			});
		}

		/// <summary>
		/// Proposes the current whole hour as a one-hour slot. For example, at 14:37 it gives today
		/// 14:00 to 15:00.
		/// </summary>
		public void LaunchAddActivityEditor()
		{
			DateTime startDateTime = DateTime.Today.AddHours(DateTime.Now.Hour);
			DateTime endDateTime = startDateTime.AddHours(1);
			// In the 23:00 hour the end stays on the same day, at 23:59.
			if (endDateTime.Date != startDateTime.Date)
				endDateTime = startDateTime.Date.AddMinutes(23 * 60 + 59);
			LaunchAddActivityEditor(startDateTime,endDateTime);
		}

		/// <summary>
		/// Puts the form back to the default icon and colour 0. Colour 0 also hides the colour
		/// frame in UpdatePickIconFrame.
		/// </summary>
		public void SetDefaultIcon()
		{
			IconGrid.ShowDefaultIcon();
			currentChosenIconId = "93f7c4dd-c2ab-4977-9dbd-e74d45df8c17";
			actualShownIconId = "93f7c4dd-c2ab-4977-9dbd-e74d45df8c17";

			//Update progressbar color to default
			progressBarColor = 0;
			UpdatePickIconFrame();
		}

		/// <summary>
		/// A longer range is cut to one hour, and a shorter one is kept. For example, 09:00 to
		/// 11:30 becomes 09:00 to 10:00. Only the times of day go to the pickers, and the date
		/// comes from start.
		/// </summary>
		public void LaunchAddActivityEditor(DateTime start, DateTime end)
		{
			if (end - start > TimeSpan.FromHours(1))
			{
				end = start.AddHours(1);
			}

			HeaderLabel.Text = translation.AppResource.Phone_EditActivity_Header_Create;
			ActivityTitleEntry.Text = "";
			ActivityDescriptionEditor.Text = "";

			// Profile settings may still be loading. In that case both early switches start off.
			if (profileSettings == null)
			{
				CanStartEarlySwitch.IsToggled = false;
				CanEndEarlySwitch.IsToggled = false;
			}
			else
			{
				CanStartEarlySwitch.IsToggled = profileSettings.AllowEarlyStart;
				CanEndEarlySwitch.IsToggled = profileSettings.AllowEarlyEnd;
			}

			SetDefaultIcon();

			StartTimePicker.Time = start.TimeOfDay;
			EndTimePicker.Time = end.TimeOfDay;

			editActivityDateView.RefreshDates(start.Date);

			OkButtonLabel.Text = translation.AppResource.Phone_EditActivity_CreateActivity;

			addingActivity = true;
			updatingActivity = false;
			EditActivityShown = true;

			// Set repeat settings
			repeatSettings = DaltavioActivity.RepeatSettings.NoRepeat;
			UpdateRepeatingSettingLabel();
			// Refreshes the time labels and the duration, and corrects the pickers if end is not
			// after start.
			UpdateStartTime(StartTimePicker.Time);
			UpdateEndTime(EndTimePicker.Time);

			ActivityTitleEntry.Focus();
		}

		/// <summary>
		/// Fills the form from an existing activity. The pickers are set before UpdateStartTime and
		/// UpdateEndTime run, so the labels and duration match the activity.
		/// </summary>
		internal void LaunchUpdateActivityEditor( DaltavioActivity activity)
		{
			this.updatedActivity = activity;

			currentChosenIconId = activity.IconId;
			progressBarColor = activity.ProgressBarColor;

			StartTimePicker.Time = activity.StartTime.TimeOfDay;
			EndTimePicker.Time = activity.EndTime.TimeOfDay;
			
			editActivityDateView.RefreshDates(activity.StartTime.Date);

			ActivityTitleEntry.Text = activity.Title;

			HeaderLabel.Text = translation.AppResource.Phone_EditActivity_Header_Update;

			if (activity.Description != null)
			{
				ActivityDescriptionEditor.Text = activity.Description;
			}
			else
			{
				ActivityDescriptionEditor.Text = "";
			}

			OkButtonLabel.Text = translation.AppResource.Phone_EditActivity_UpdateActivity;

			addingActivity = false;
			updatingActivity = true;

			EditActivityShown = true;

			// An activity with no schedule is treated as NoRepeat, both for the label and for the
			// later update path.
			if (activity.ActivitySchedule == null)
			{
				previousRepeatSetting = DaltavioActivity.RepeatSettings.NoRepeat;
				repeatSettings = previousRepeatSetting;
			}
			else
			{
				previousRepeatSetting = activity.ActivitySchedule.RepeatSettings;
				repeatSettings = activity.ActivitySchedule.RepeatSettings;
			}

			UpdateRepeatingSettingLabel();
			UpdateStartTime(StartTimePicker.Time);
			UpdateEndTime(EndTimePicker.Time);

			CanEndEarlySwitch.IsToggled = activity.AllowEarlyEnd;
			CanStartEarlySwitch.IsToggled = activity.AllowEarlyStart;

			// Passing only the activity takes the SoftUpdate branch of SetIconGrid, which shows
			// the stored icon without loading a new image.
			SetIconGrid(null, null, activity);
			actualShownIconId = activity.IconId;
		}

		private void OnActivityTitleFrameTapped(object sender, EventArgs e)
		{
			ActivityTitleEntry.Focus();
		}

		private void OnActivityDescriptionFrameTapped(object sender, EventArgs e)
		{
			ActivityDescriptionEditor.Focus();
		}

		/// <summary>
		/// Navigation is refused while the icons page is still loading. Otherwise the editor flag
		/// is cleared because another page now covers the view.
		/// </summary>
		private void OnIconTapped(object sender, EventArgs e)
		{
			if (IconNavigation.IconsPage.CurrentlyLoading)
			{
				Console.WriteLine("OnIconTapped - IconsPage is currently being loaded. Aborting navigating user");
				return;
			}
			EditActivityShown = false;
			bool isIphone = Phone.Instance.IsIPhone();
			Core.PageManager.Instance().SwitchToFromMainPage(IconNavigation.IconsPage.Instance(this),isIphone);
		}

		private void OnPickColorTapped(object sender, EventArgs e)
		{
			EditActivityShown = false;
			bool isIphone = Phone.Instance.IsIPhone();
			Core.PageManager.Instance().SwitchToFromMainPage(new IconColorPickerPage(this),isIphone);
		}

		public void ShowIconLoadingIndicator()
		{
			IconImageLoadingIndicator.IsRunning = true;
			IconImageLoadingIndicator.IsVisible = true;
		}

		public void HideIconLoadingIndicator()
		{
			IconImageLoadingIndicator.IsRunning = false;
			IconImageLoadingIndicator.IsVisible = false;
		}

		/// <summary>
		/// Sets EditActivityShown again, since the colour page had cleared it. A null value stores
		/// 1, meaning no colour. For example, "#FF8000" is stripped to "FF8000" and stored as
		/// 16744448. A string that is not hex makes int.Parse throw.
		/// </summary>
		internal void OnColorPicked(string hex)
		{
			EditActivityShown = true;
			if (hex == null)
			{
				// null - Pick no color
				progressBarColor = 1;
				IconGrid.ClearBackground();
				UpdatePickIconFrame();
			}
			else
			{
				// Picked a color
				if (hex.StartsWith("#"))
				{
					hex = hex.Substring(1, hex.Length - 1);
				}
				progressBarColor = int.Parse(hex, NumberStyles.HexNumber);

				IconGrid.SetBackgroundColor(hex);
				UpdatePickIconFrame();

			}
		}

		/// <summary>
		/// Colour rule: a new emoji icon resets the colour to 1, a new image icon resets it to 0,
		/// and an icon that comes with its source keeps the current colour.
		/// </summary>
		internal void OnIconPicked(DaltavioIcon icon, bool isEmoji, ImageSource source = null)
		{
			EditActivityShown = true;

			// A source comes only with the image of the icon picked before (IconsPage passes it once
			// downloaded), which keeps the colour chosen since.
			if (isEmoji && source == null)
			{
				// Reset if user chose emoji icon
				progressBarColor = 1;
			}
			else if (source == null)
			{
				progressBarColor = 0;
			}

			if (source == null)
			{
				// Without a source, the image is looked up from the icon manager. If it is still
				// null, an error is logged, but the grid is updated anyway.
				source = IconManager.Instance.GetImage(icon, false);
			} 

			if (source == null)
			{
				Console.WriteLine("EditAtivityView - >> ERROR << - OnIconPicked, Source is null");

			}
			SetIconGrid(source, icon);

			// Set reference to new icon
			currentChosenIconId = icon.IconId;
			actualShownIconId = icon.IconId;

			AdjustTextAlignments();
		}

		// Called when Gallery Icon has been chosen
		internal void OnIconCreated(DaltavioIcon icon, byte[] array)
		{
			EditActivityShown = true;
			ImageSource source = IconManager.Instance.GetImage(icon, false);

			SetIconGrid(source, icon);
			// Set reference to new icon
			currentChosenIconId = icon.IconId;
			actualShownIconId = icon.IconId;

			AdjustTextAlignments();
		}

		/// <summary>
		/// Refreshes the colour frame first. An existing activity with no source gets a soft
		/// update. Otherwise a temporary activity is built from the icon and the current colour,
		/// only for display, so icon must not be null in that case.
		/// </summary>
		private void SetIconGrid(ImageSource source, DaltavioIcon icon, DaltavioActivity activity = null)
		{
			UpdatePickIconFrame();
			if (source == null && activity != null)
			{
				IconGrid.SoftUpdate(activity);
				return;
			}
			
			if (activity == null)
			{
				// Create new activity object
				activity = new DaltavioActivity();
				activity.Icon = icon;
				activity.IconId = icon.IconId;
				activity.ProgressBarColor = progressBarColor;
				// Plain hex without padding. For example, 16744448 gives "FF8000" and 1 gives "1".
				activity.ProgressBarColorHex = progressBarColor.ToString("X");
			}
			IconGrid.RefreshIcon(activity,source);
		}

		private void UpdatePickIconFrame()
		{
			// The values 0 and 8839348 hide the colour frame. The value 1 shows the transparent
			// image, and any other value shows a box in that colour.
			if (progressBarColor == 0 || progressBarColor == 8839348)
			{
				PickColorFrame.IsVisible = false;
			}
			else
			{
				PickColorFrame.IsVisible = true;

				if (progressBarColor == 1)
				{
					CurrentColorTransparentImage.IsVisible = true;
					CurrentColorBoxView.IsVisible = false;
				}
				else
				{
					CurrentColorTransparentImage.IsVisible = false;
					CurrentColorBoxView.IsVisible = true;

					// Six hex digits with leading zeros, so a red below 0x10 keeps its place.
					string hex = progressBarColor.ToString("X6");
					CurrentColorBoxView.Color = Color.FromHex(hex);
				}
			}
		}

		private void OnStartTimeTapped(object sender, EventArgs e)
		{
			Console.WriteLine("EditActivityView - OnStartTimeTapped");
			StartTimePicker.Focus();
		}

		private void OnEndTimeTapped(object sender, EventArgs e)
		{
			Console.WriteLine("EditActivityView - OnEndTimeTapped");
			EndTimePicker.Focus();
		}

		/// <summary>
		/// A start of 23:59 is moved to 23:58, so an end one minute later still fits on the same
		/// day. If start is not before end, end is pushed to start plus one minute. For example, a
		/// start of 16:00 against an end of 15:00 moves the end to 16:01.
		/// </summary>
		private void UpdateStartTime(TimeSpan startTime)
		{
			Console.WriteLine("EditActivityView - UpdateStartTime called");
			if (StartTimePicker.IsFocused){
				Console.WriteLine("EditActivityView - UpdateStartTime skipped as StartTimePicker is in focus");
				return;
			}
			if (startTime.Hours == 23 && startTime.Minutes == 59)
			{
				// Max Time
				startTime = new TimeSpan(23, 58, 0);
				StartTimePicker.Time = startTime;
			}

			StartTimeLabel.Text = TimeSpanToString(startTime);


			if (GetStartTime() >= GetEndTime())
			{
				// shift end time rythmically with start time
				EndTimePicker.Time = startTime.Add(TimeSpan.FromMinutes(1));
				// The recursion ends here, because end is now after start, so UpdateEndTime only
				// refreshes its label and the duration.
				UpdateEndTime(EndTimePicker.Time);
			}
			else
			{
				UpdateEndDurationTime();
			}

		}

		/// <summary>
		/// An end of 0:00 is moved to 0:01. If start is not before end, start is pulled back to end
		/// minus one minute. For example, an end of 08:00 against a start of 09:00 moves the start
		/// to 07:59.
		/// </summary>
		private void UpdateEndTime(TimeSpan endTime)
		{
			Console.WriteLine("EditActivityView - UpdateEndTime called");
			if (EndTimePicker.IsFocused)
			{
				Console.WriteLine("EditActivityView - UpdateEndTime skipped as EndTimePicker is in focus");
				return;
			}
			// Cannot allow 0:00 as end time
			if (endTime.Hours == 0 && endTime.Minutes == 0)
			{
				// Min Time 0:00
				endTime = new TimeSpan(0, 1, 0);
				EndTimePicker.Time = endTime;
			}

			EndTimeLabel.Text = TimeSpanToString(endTime);

			if (GetStartTime() >= GetEndTime())
			{
				// Shift start time rythmically with end time
				StartTimePicker.Time = endTime.Add(TimeSpan.FromMinutes(-1));
				UpdateStartTime(StartTimePicker.Time);
			}
			UpdateEndDurationTime();
		}

		private void UpdateEndDurationTime()
		{
			// Duration in whole minutes, turned into text with the translated singular and plural
			// units.
			EndDurationLabel.Text = TimeFormatter.TimeSpanToString(GetEndTime()-GetStartTime(),translation.AppResource.General_Hour,translation.AppResource.General_Hours,translation.AppResource.General_Minute,translation.AppResource.General_Minutes);
		}

		/// <summary>
		/// Keeps only hours and minutes, so seconds in the picker value never affect comparisons or
		/// stored times.
		/// </summary>
		private TimeSpan GetStartTime()
		{
			return new TimeSpan(0, StartTimePicker.Time.Hours, StartTimePicker.Time.Minutes, 0);
		}

		private TimeSpan GetEndTime()
		{
			return new TimeSpan(0, EndTimePicker.Time.Hours, EndTimePicker.Time.Minutes, 0);
		}

		private DateTime GetStartDateTime()
		{
			return editActivityDateView.GetCurrentSelectedDate().Add(GetStartTime());
			
		}

		/// <summary>
		/// An end that is not after the start rolls to the next day. For example, a start on the
		/// 5th at 22:00 with an end at 01:00 gives an end on the 6th at 01:00.
		/// </summary>
		private DateTime GetEndDateTime()
		{
			DateTime end = editActivityDateView.GetCurrentSelectedDate().Add(GetEndTime());
			if (end <= GetStartDateTime())
			{
				end = end.AddDays(1);
			}
			return end;
		}

		/// <summary>
		/// Pads hours and minutes to two digits, so 7:05 becomes "07:05". Days in the span are
		/// ignored.
		/// </summary>
		private string TimeSpanToString(TimeSpan time)
		{
			string hourString = time.Hours.ToString();

			if (time.Hours == 0)
			{
				hourString = "00";
			}
				
			else if (time.Hours < 10)
			{
				hourString = "0" + hourString;
			}

			string minString = time.Minutes.ToString();

			if (time.Minutes == 0)
			{
				minString = "00";
			}
				
			else if (time.Minutes < 10)
			{
				minString = "0" + minString;
			}

			return hourString + ":" + minString;
		}

		/// <summary>
		/// Only logs the new value and changes no state.
		/// </summary>
		private void OnSwitchRepeatEveryDayToggled(object sender, ToggledEventArgs e)
		{
			Console.WriteLine("EditActivityView - OnSwitchRepeatEveryDay " + e.Value);
		}

		/// <summary>
		/// Closes without saving. The keyboard is hidden first so it does not stay over the menu.
		/// </summary>
		private void OnCrossButtonClicked(object sender, EventArgs e)
		{
			EditActivityShown = false;
			KeyboardHider.HideKeyboard();
			menuView.HideEditActivityView();
		}


		private void OnRepeatFrameTapped(object sender, EventArgs e)
		{
			Console.WriteLine("EditACtivityView - OnRepeatFrameTapped");

			Device.BeginInvokeOnMainThread(async () =>
			{
				await InvokeRepeatingSettingDialogue();
			});
		}

		/// <summary>
		/// The option text is matched back to its index, so the order of options must follow the
		/// enum cases below. The Cancel text matches no option, so it leaves repeatSettings
		/// unchanged and only refreshes the label.
		/// </summary>
		private async Task InvokeRepeatingSettingDialogue()
		{
			string no = translation.AppResource.Phone_EditActivity_Repeat_NoRepeats;
			string daily = translation.AppResource.Phone_EditActivity_Repeat_Daily;
			string weekDays = translation.AppResource.Phone_EditActivity_Repeat_Weekdays;
			string week = translation.AppResource.Phone_EditActivity_Repeat_Weekly;
			string twoWeeks = translation.AppResource.Phone_EditActivity_Repeat_EverySecondWeek;


			string[] options = new string[] { no, daily, weekDays, week, twoWeeks };

				string userChoice = await Application.Current.MainPage.DisplayActionSheet(
					translation.AppResource.Phone_EditActivity_RepeatHeader,
					translation.AppResource.General_Cancel,
					null,
					options);
				
				AdjustTextAlignments();

				if (userChoice == null)
				{
					// User canceled
					return;
				}
				else
				{
					if (userChoice.Equals(options[0]))
					{
						repeatSettings = DaltavioActivity.RepeatSettings.NoRepeat;
                    }
                    else if (userChoice.Equals(options[1]))
                    {
                        repeatSettings = DaltavioActivity.RepeatSettings.Daily;
                    }
                    else if (userChoice.Equals(options[2]))
                    {
						repeatSettings = DaltavioActivity.RepeatSettings.Weekdays;
                    }
                    else if (userChoice.Equals(options[3]))
                    {
						repeatSettings = DaltavioActivity.RepeatSettings.Weekly;
                    }
                    else if (userChoice.Equals(options[4]))
                    {
						repeatSettings = DaltavioActivity.RepeatSettings.EverySecondWeek;
                    }
				}

			UpdateRepeatingSettingLabel();
		}

		/// <summary>
		/// A value not listed here leaves the previous label text in place.
		/// </summary>
		private void UpdateRepeatingSettingLabel()
		{
			if (repeatSettings == DaltavioActivity.RepeatSettings.NoRepeat)
				RepeatSettingLabel.Text = translation.AppResource.Phone_EditActivity_Repeat_NoRepeats;
			else if (repeatSettings == DaltavioActivity.RepeatSettings.Daily)
				RepeatSettingLabel.Text = translation.AppResource.Phone_EditActivity_Repeat_Daily;
			else if (repeatSettings == DaltavioActivity.RepeatSettings.Weekdays)
				RepeatSettingLabel.Text = translation.AppResource.Phone_EditActivity_Repeat_Weekdays;
			else if (repeatSettings == DaltavioActivity.RepeatSettings.Weekly)
				RepeatSettingLabel.Text = translation.AppResource.Phone_EditActivity_Repeat_Weekly;
			else if (repeatSettings == DaltavioActivity.RepeatSettings.EverySecondWeek)
				RepeatSettingLabel.Text = translation.AppResource.Phone_EditActivity_Repeat_EverySecondWeek;
			
			AdjustTextAlignments();
		}

		/// <summary>
		/// Saving is refused when the title is blank. An add starts its save without waiting for
		/// it. An update is awaited, because it may show a second dialog before the view hides.
		/// </summary>
		private async void OnOkButtonClicked(object sender, EventArgs e)
		{
			// Validate input and show alert if not vald

			if (!ValidActivityTitle())
			{
				BannerViewManager.ShowMessage(translation.AppResource.Phone_Alert_MissingTitle, BannerViewManager.BannerType.Alert);
				return;
			}

			EditActivityShown = false;

			if (addingActivity)
			{
				// Add new Activity
				CreateNewActivity();
			}

			if (updatingActivity)
			{
				await UpdateActivityAsync(updatedActivity);
			}

			menuView.HideEditActivityView();
		}

		/// <summary>
		/// Any character other than a space, such as a tab, counts as content. So "   " gives false
		/// and " a" gives true.
		/// </summary>
		private bool ValidActivityTitle()
		{
			if (ActivityTitleEntry.Text == null)
			{
				return false;
			}
			string title = ActivityTitleEntry.Text;
			for (int i = 0; i < title.Length; i++)
			{
				char c = title[i];

				if (c != ' ')
				{
					// Letters found
					return true;
				}
			}
			// No letters found
			return false;

		}

		/// <summary>
		/// Builds the new activity from the form and the current profile. A schedule is always
		/// attached, even for NoRepeat, with no end date.
		/// </summary>
		private void CreateNewActivity()
		{
			string currentProfileId = Phone.Instance.ProfileManager.GetCurrentProfileId();
			DaltavioActivity activity = DaltavioActivity.DefaultDaltavioActivity(currentProfileId);

			activity.Title = ActivityTitleEntry.Text;
			activity.Description = ActivityDescriptionEditor.Text;
			activity.StartTime = GetStartDateTime();
			activity.EndTime = GetEndDateTime();

			DaltavioActivity.DaltavioActivitySchedule schedule = DaltavioActivity.DefaultActivitySchedule();
			schedule.EnableEndDate = false;
			schedule.RepeatSettings = repeatSettings;

			activity.ActivitySchedule = schedule;
			activity.UseProgressbarCountdown = true;
			activity.IconId = currentChosenIconId;
			activity.Icon.IconId = currentChosenIconId;

			activity.ProgressBarColor = progressBarColor;

			activity.AllowEarlyStart = CanStartEarlySwitch.IsToggled;
			activity.AllowEarlyEnd = CanEndEarlySwitch.IsToggled;

			// reminder Settings --> From Profile
			if (profileSettings == null)
			{
				// Use default settings
				activity.ReminderBeforeStart = 5;
				activity.EnableReminderBeforeStart = true;
				activity.EnableNotifyStart = true;
				activity.EnableNotifyHalfway = true;
				activity.EnableNotifyBeforeEnd = true;

			}
			else
			{
				activity.ReminderBeforeStart = profileSettings.ReminderBeforeStart;
				activity.EnableReminderBeforeStart = profileSettings.EnableReminderBeforeStart;
				activity.EnableNotifyStart = profileSettings.EnableNotifyStart;
				activity.EnableNotifyHalfway = profileSettings.EnableNotifyHalfway;
				activity.EnableNotifyBeforeEnd = profileSettings.EnableNotifyBeforeEnd;
			}

			// The schedule view is moved to the start date before the save is started. The save
			// then runs in the background without being awaited.
			menuView.ScheduleView.PrepareDate(activity.StartTime.Date);

			Task.Run(() =>
			{
				return AdminManager.Instance().CreateDaltavioActivity(activity,true);
			});
		}

		/// <summary>
		/// Writes the form values into the activity in place, then picks a save path. A
		/// non-repeating activity is saved alone. An activity that repeats now but did not before
		/// goes through the conversion call. Otherwise the user chooses between this occurrence
		/// only and this one plus all that follow.
		/// </summary>
		private async Task UpdateActivityAsync(DaltavioActivity activity)
		{
			// The activity as stored, put back if the user cancels below.
			string storedActivity = Newtonsoft.Json.JsonConvert.SerializeObject(activity);
			//Update Settings
			activity.Title = ActivityTitleEntry.Text;
			activity.Description = ActivityDescriptionEditor.Text;
			activity.StartTime = GetStartDateTime();
			activity.EndTime = GetEndDateTime();
			activity.ProgressBarColor = progressBarColor;
			activity.IconId = currentChosenIconId;
			activity.Icon.IconId = currentChosenIconId;
			activity.AllowEarlyStart = CanStartEarlySwitch.IsToggled;
			activity.AllowEarlyEnd = CanEndEarlySwitch.IsToggled;

			if (activity.ActivitySchedule == null)
			{
				// Older activities may have no schedule, so one is created before the repeat rule
				// is stored.
				activity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
			}

			activity.ActivitySchedule.RepeatSettings = repeatSettings;

			menuView.ScheduleView.PrepareDate(activity.StartTime.Date);

			if (!activity.IsRepeating())
			{
				// No need to ask user if he wants to update one or this and following
				await Task.Run(() => { return AdminManager.Instance().UpdateDaltavioActivity(activity,false); });

				return;
			}

			if (previousRepeatSetting == DaltavioActivity.RepeatSettings.NoRepeat)
				{
					// Activity has previously been with no repeat settings. So there is no need to ask user if he want to update one or more
					await Task.Run(()=>
					{
						return AdminManager.Instance().UpdateDaltavioActivityNonrepeatToRepeat(activity);
					});
				
					return;
				}

			string headerText = translation.AppResource.Phone_UpdateRepeating_Header;
			string option1 = translation.AppResource.Phone_UpdateRepeating_OptionOne;
			 string option2 = translation.AppResource.Phone_UpdateRepeating_OptionTwo;

			string[] options = new string[] { option1, option2 };

			var userChoice = await Application.Current.MainPage.DisplayActionSheet(
				headerText,
				translation.AppResource.General_Cancel,
				null,
				options);

			// A dismissal gives null and Cancel gives its text. Either saves nothing, and the
			// activity object gets its stored values back; the view still closes afterwards.
			if (userChoice == null || userChoice == translation.AppResource.General_Cancel)
			{
				// User canceled
				Newtonsoft.Json.JsonConvert.PopulateObject(storedActivity, activity);
				return;
			}
			// The first option updates only this occurrence. The other updates this one and all
			// following ones.
			bool updateRepeats = false;

			if (userChoice == options[0])
			{
				// Update only this activity
				updateRepeats = false;
			}
			else
			{
				// Update this and all following alike according to repeat settings
				updateRepeats = true;
			}

			await Task.Run(() => { return AdminManager.Instance().UpdateDaltavioActivity(activity, updateRepeats); });
		}

		/// <summary>
		/// Runs transition code before showing itself
		/// Then it simply shows itself
		/// </summary>
		public async void Show()
		{
			await EditActivityScrollView.ScrollToAsync(0, 0, false);
			AdjustTextAlignments();
			UpdateProfileSettings();
			IsVisible = true;
			EditActivityShown = true;
			menuView.ScheduleView.HideAllSidecars();
		}

		/// <summary>
		/// Hides itself
		/// </summary>
		public void Hide()
		{
			IsVisible = false;
		}

		/// <summary>
		/// Static entry for the Android back button. It clears the flag even when no instance
		/// exists, and closes the editor the same way as the cross button.
		/// </summary>
		public static void OnAndroidBackbuttonTapped()
		{
			Console.WriteLine("EditActivityView - On Android Back button Tapped");
			EditActivityShown = false;

			if (instance != null)
			{
				KeyboardHider.HideKeyboard();
				instance.menuView.HideEditActivityView();
			}
			else
			{
				Console.WriteLine("EditActivityView - >> ERROR << - OnAndroidBackbuttonTapped with edit activity shown, but instance was null");
			}
		}
	}
}
