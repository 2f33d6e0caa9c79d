/*
 * Lets the user pick how often background updates run and shows the current choice. The
 * constructor fills the title, the navigation header and the labels from translated resources,
 * then reads the stored user settings to show the current frequency. Tapping the change control
 * opens an action sheet on the main thread. A picked option is mapped to a frequency value, saved
 * through the repository, shown in the label, and then the background update manager is asked to
 * set up updates again. Settings are loaded from the repository at each step rather than kept in a
 * field.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Menu.Profile.ProfileSettings
{
    public partial class SyncSettingsPage : ContentPage
    {

        public SyncSettingsPage()
        {
            InitializeComponent();
            SetupTextFields();
        }

        void SetupTextFields()
        {
            var title = translation.AppResource.Phone_ProfileView_SyncSettings;
            this.Title = title;
            SyncSettingsPageNavigationBar.SetHeaderText(title);

            LabelBackgroundUpdatesChange.Text = translation.AppResource.Phone_Settings_Change;
            LabelBackgroundUpdatesDescription.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_Description;

            // Runs after InitializeComponent has created the label, so the page opens showing the
            // frequency already stored.
            UpdateLabelCurrentBackgroundUpdatesSetting();
        }

        private void OnChangeBackgroundFrequencyClicked(object sender, EventArgs args)
        {
            // The click handler returns at once, while the action sheet is awaited inside a
            // callback queued on the main thread.
            Device.BeginInvokeOnMainThread(
				async () => {
					await InvokeChangeBackgroundFrequencyDialogue();
				}
			);
        }

		private async Task InvokeChangeBackgroundFrequencyDialogue() 
		{
			// The order here matters: indices 0 to 5 are matched below against the picked text to
			// choose the frequency, so adding or reordering entries must keep both lists in step.
			string[] options = {
				translation.AppResource.Phone_Settings_BackgroundFrequency_Never,
				translation.AppResource.Phone_Settings_BackgroundFrequency_15min,
				translation.AppResource.Phone_Settings_BackgroundFrequency_30min,
				translation.AppResource.Phone_Settings_BackgroundFrequency_1hour,
				translation.AppResource.Phone_Settings_BackgroundFrequency_6hour,
				translation.AppResource.Phone_Settings_BackgroundFrequency_12hour
			};
			// Passes the cancel text and a null destructive button, and resolves to the text of
			// whatever the user chose.
			var userPick = await DisplayActionSheet( 
                translation.AppResource.Phone_Settings_BackgroundFrequency_HowOften,
                translation.AppResource.General_Cancel,
                null, 
                options);
			
			// Null means no button was chosen. Any other text that is not in options, such as the
			// cancel text, falls through every branch below and leaves the frequency as loaded.
			if (userPick == null) 
                return;

			System.Console.WriteLine("SettingsPage - User picked background frequency " + userPick);
			var userSettings = Phone.Instance.Repository.LoadUserSettings();
			 
            // Matching is by displayed text, so if two translations were equal the earlier option
            // would always win.
            if (userPick.Equals(options[0]))
			{
                userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.Never;
			}
			else if (userPick.Equals(options[1]))
			{
				userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.FifteenMinutes;
			}
			else if (userPick.Equals(options[2]))
			{
				userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.ThirtyMinutes;
			}
			else if (userPick.Equals(options[3]))
			{
				userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.OneHour;
			}
			else if (userPick.Equals(options[4]))
			{
				userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.SixHours;
			}
			else if (userPick.Equals(options[5]))
			{
				userSettings.BackgroundUpdateFrequency = common.Storage.UserSettings.UpdateFrequency.TwelveHours;
			}

			// Saved before the label refresh, because UpdateLabelCurrentBackgroundUpdatesSetting
			// reloads from the repository instead of using this object.
			Phone.Instance.Repository.SaveUserSettings(userSettings);

			UpdateLabelCurrentBackgroundUpdatesSetting();
			// Runs after the save, so any settings it loads already hold the new frequency.
			Phone.Instance.BackgroundUpdateManager.SetupBackgroundUpdates();
		}

		private void UpdateLabelCurrentBackgroundUpdatesSetting()
		{
			var userSettings = Phone.Instance.Repository.LoadUserSettings();

			// A frequency with no matching branch leaves the label text as it was.
			if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.Never)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_Never_Current;
			}
			else if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.FifteenMinutes)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_15min_Current;
			}
			else if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.ThirtyMinutes)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_30min_Current;
			}
			else if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.OneHour)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_1hour_Current;
			}
			else if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.SixHours)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_6hour_Current;
			}
            else if (userSettings.BackgroundUpdateFrequency == common.Storage.UserSettings.UpdateFrequency.TwelveHours)
			{
				LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_12hour_Current;
			}
		}
     }
}
