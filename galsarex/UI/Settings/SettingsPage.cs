/*
 * Shows and edits the phone's user settings for banner notifications, vibrations and background
 * update frequency, through one cached page instance. Instance() refills every label and switch
 * from stored settings each time it is fetched. Each switch handler loads the settings, changes
 * one field and saves them straight away. The notification handlers then recompute the derived
 * "deactivate all" switch and re-run notification setup. A frequency picked from an action sheet
 * is mapped by its position in the option list, saved, shown in the label and applied to
 * background updates.
 */
using System;

using Xamarin.Forms;
using common.Storage;
using System.Threading.Tasks;

namespace galsarex.UI.Settings
{
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Cached page shared by every call to Instance(); it is created once and then reused.
        /// </summary>
        static SettingsPage instance;

        /// <summary>
        /// Private, so the page can only be obtained through Instance(), which also fills it with
        /// text and settings.
        /// </summary>
        SettingsPage()
        {
            // Builds the controls declared in the page's markup; every label, switch and grid used
            // below is null until this has run.
            InitializeComponent();
        }
      

        /// <summary>
        /// Fills all visible text from the localized resources and hides sections that do not apply
        /// on tablets.
        /// </summary>
        void SetupTextFields()
        {

            Title = translation.AppResource.Phone_SettingsPage_Settings;

            LabelNotificationsHeader.Text = translation.AppResource.Phone_SettingsPage_NotificationHeader;
            LabelNotificationsDescription.Text = translation.AppResource.Phone_SettingsPage_HeadDescription;
            LabelDeactivateAllNotifications.Text = translation.AppResource.Phone_SettingsPage_DeactivateAll;
            LabelShowNotificationsReminder.Text = translation.AppResource.Phone_SettingsPage_Reminder;
            LabelShowNotificationsStart.Text = translation.AppResource.Phone_SettingsPage_Start;
            LabelShowNotificationsHalfway.Text = translation.AppResource.Phone_SettingsPage_Halfway;
            LabelShowNotificationsDone.Text = translation.AppResource.Phone_SettingsPage_Done;

            LabelVibrationsHeader.Text = translation.AppResource.Phone_SettingsPage_VibrationsHeader;
            LabelVibrationsDescription.Text = translation.AppResource.Phone_SettingsPage_VibrationsDescription;
            LabelAllowVibrationsWithinApp.Text = translation.AppResource.Phone_SettingsPage_AllowInternalVibrations;
            LabelAllowVibrationsOutsiteApp.Text = translation.AppResource.Phone_SettingsPage_AllowExternalVibrations;

            LabelBackgroundUpdatesHeader.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_Header;
            LabelBackgroundUpdatesChange.Text = translation.AppResource.Phone_Settings_Change;
            LabelBackgroundUpdatesDescription.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_Description;
            // Reads the stored frequency, so the label is correct before the user opens the action
            // sheet.
            UpdateLabelCurrentBackgroundUpdatesSetting();
            if (Device.Idiom == TargetIdiom.Tablet)
            { // if the device is a tablet, we don't need to show the notification section since notifications are not available on tablet
                LabelNotificationsHeader.IsVisible = false;
                LabelBackgroundUpdatesHeader.IsVisible = false;
                HideVibrationSettings();
            }
        }

        void HideVibrationSettings()
        {
            // if the device is a tablet, we don't need to show the vibration section since vibrations are not available on tablet
            LabelVibrationsHeader.IsVisible = false;
            // The divider above the vibration section is hidden with it, so no empty separator is
            // left behind.
            GridNotificationsVibrationsDivider.IsVisible = false;
            GridVibrationDescription.IsVisible = false;
            GridVibrations1.IsVisible = false;
            GridVibrations2.IsVisible = false;
        }

        /// <summary>
        /// Hides the dividers, header, description and change row of the background-update section
        /// together.
        /// </summary>
        void HideBackgroundUpdateSettings()
        {
            GridVibrationsBackgroundUpdatesDivider.IsVisible = false;
            LabelBackgroundUpdatesHeader.IsVisible = false;
            GridBackgroundUpdatesDescription.IsVisible = false;
            GridBackgroundUpdatesSettings.IsVisible = false;
        }

        /// <summary>
        /// Copies the stored flags onto the switches. Setting IsToggled raises a switch's Toggled
        /// event when the value changes, so any handler attached to that switch also runs and saves
        /// the same value back.
        /// </summary>
        public void SetupSettings()
        {
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();

            SwitchAllowActivityDoneBannerNotifications.IsToggled = userSettings.AllowActivityDoneBannerNotifications;
            SwitchAllowActivityHalfwayBannerNotifications.IsToggled = userSettings.AllowActivityHalfwayBannerNotifications;
            SwitchAllowActivityReminderBannerNotifications.IsToggled = userSettings.AllowActivityReminderBannerNotifications;
            SwitchAllowActivityStartedBannerNotifications.IsToggled = userSettings.AllowActivityStartBannerNotifications;
            SwitchAllowVibrationsWithinApp.IsToggled = userSettings.AllowInternalVibrations;
            SwitchAllowVibrationsOutsiteApp.IsToggled = userSettings.AllowExternalVibrations;

            // Must run after the four banner switches are set, because the "deactivate all" state
            // is derived from them, not loaded from storage.
            UpdateSwitchDeactivateAllBannerNotifications();
        }


        /// <summary>
        /// Creates the page on first use. Every call refreshes it from current resources and stored
        /// settings, so a reused page never shows stale values.
        /// </summary>
        public static SettingsPage Instance()
        {
            if (instance == null)
            {
                instance = new SettingsPage();
            }
            // Runs even when the instance already existed, so changes made elsewhere since the
            // last visit appear here.
            instance.SetupTextFields();
            instance.SetupSettings();
            return instance;
        }

        void OnSwitchDeactivateAllBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchDeactivateAllBannerNotificationsToggled , " + e.Value.ToString());

            // Reads the current switch states rather than storage, so it reflects what the user
            // sees at the moment of the toggle.
            bool allSwitchedOff = !SwitchAllowActivityDoneBannerNotifications.IsToggled && !SwitchAllowActivityHalfwayBannerNotifications.IsToggled && !SwitchAllowActivityReminderBannerNotifications.IsToggled && !SwitchAllowActivityStartedBannerNotifications.IsToggled;
            // Example: all four banner switches are off and the user turns "deactivate all" off.
            // There is nothing left to deactivate, so the switch is forced back on and the method
            // returns without re-running notification setup.
            if (!e.Value && allSwitchedOff)
            { // if user toggles off the switch, but all the other switches are off, we need to switch it back on
                SwitchDeactivateAllBannerNotifications.IsToggled = true;
                return;
            }
            else if (e.Value)
            { // if user toggles on the switch, we need to turn off all other notification settings
                // Storage is written before the switches change. The handlers those switch changes
                // may raise then load settings that are already all false.
                UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
                userSettings.AllowActivityDoneBannerNotifications = false;
                userSettings.AllowActivityHalfwayBannerNotifications = false;
                userSettings.AllowActivityReminderBannerNotifications = false;
                userSettings.AllowActivityStartBannerNotifications = false;
                Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);
                // Turning each switch off raises its Toggled event when it was on. Its handler
                // saves false again and sets "deactivate all" to true, which it already is.
                SwitchAllowActivityDoneBannerNotifications.IsToggled = false;
                SwitchAllowActivityHalfwayBannerNotifications.IsToggled = false;
                SwitchAllowActivityReminderBannerNotifications.IsToggled = false;
                SwitchAllowActivityStartedBannerNotifications.IsToggled = false;
            }

            // Reached when the switch is turned on, or turned off while at least one banner switch
            // is still on. In that second case storage is left unchanged.
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        /// <summary>
        /// Uses the same load, set one flag, save sequence as the other banner handlers. Loading
        /// fresh each time keeps the other flags as they are in storage.
        /// </summary>
        void OnSwitchAllowActivityStartedBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchDeactivateActivityStartedBannerNotificationsToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowActivityStartBannerNotifications = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);

            // Keeps "deactivate all" consistent. Turning this switch on clears it, and turning the
            // last banner switch off sets it.
            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        void OnSwitchAllowActivityDoneBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityDoneBannerNotificationsToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowActivityDoneBannerNotifications = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);

            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        void OnSwitchAllowActivityHalfwayBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityHalfwayBannerNotificationsToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowActivityHalfwayBannerNotifications = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);

            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        void OnSwitchAllowActivityReminderBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityReminderBannerNotificationsToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowActivityReminderBannerNotifications = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);

            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }

        /// <summary>
        /// "deactivate all" is on exactly when none of the four banner switches is on. Example:
        /// only Halfway on gives false; Halfway turned off too gives true.
        /// </summary>
        void UpdateSwitchDeactivateAllBannerNotifications()
        {
            if (SwitchAllowActivityDoneBannerNotifications.IsToggled || SwitchAllowActivityHalfwayBannerNotifications.IsToggled || SwitchAllowActivityReminderBannerNotifications.IsToggled || SwitchAllowActivityStartedBannerNotifications.IsToggled)
            {
                SwitchDeactivateAllBannerNotifications.IsToggled = false;
            }
            else
            {
                SwitchDeactivateAllBannerNotifications.IsToggled = true;
            }
        }


        /* VIBRATIONS */

        void OnSwitchAllowVibrationsWithinAppToggled(object sender, ToggledEventArgs e)
        {
            // Vibration flags are only saved. Unlike the banner handlers, no notification or other
            // setup is re-run here.
            System.Console.WriteLine("SettingsPage - OnSwitchAllowVibrationsWithinAppToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowInternalVibrations = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);
        }
        void OnSwitchAllowVibrationsOutsiteAppToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowVibrationsOutsiteAppToggled , " + e.Value.ToString());
            UserSettings userSettings = Storage.RepositoryPhone.Instance.LoadUserSettings();
            userSettings.AllowExternalVibrations = e.Value;
            Storage.RepositoryPhone.Instance.SaveUserSettings(userSettings);
        }


        /* BACKGROUND UPDATES FREQUENCY ACTIONSHEET */

        void OnChangeBackgroundFrequencyClicked(object sender, EventArgs args)
        {
            // The action sheet is awaited inside a lambda posted to the main thread, because it is
            // UI work and the click handler itself returns void.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await InvokeChangeBackgroundFrequencyDialogue();
            });
        }

        async Task InvokeChangeBackgroundFrequencyDialogue()
        {
            // The order of this array matters. Each position is matched to one frequency value
            // below, so adding or reordering entries means changing both places.
            string[] options = {
                translation.AppResource.Phone_Settings_BackgroundFrequency_Never,
                translation.AppResource.Phone_Settings_BackgroundFrequency_15min,
                translation.AppResource.Phone_Settings_BackgroundFrequency_30min,
                translation.AppResource.Phone_Settings_BackgroundFrequency_1hour,
                translation.AppResource.Phone_Settings_BackgroundFrequency_6hour,
                translation.AppResource.Phone_Settings_BackgroundFrequency_12hour
            };

            // A null answer ends the method without saving. Tapping the cancel button returns the
            // cancel text instead, which matches no option, so the frequency stays unchanged but
            // is still saved and re-applied.
            var answer = await DisplayActionSheet(translation.AppResource.Phone_Settings_BackgroundFrequency_HowOften, translation.AppResource.General_Cancel, null, options);
            if (answer == null) return;
            System.Console.WriteLine("SettingsPage - User picked background frequency " + answer);
            // Loads and saves through Phone.Instance.Repository, while the switch handlers use
            // Storage.RepositoryPhone.Instance.
            UserSettings userSettings = Phone.Instance.Repository.LoadUserSettings();
            // Compares against the localized texts. If two options had identical text, the earlier
            // position would win.
            if (answer.Equals(options[0]))
            { // never
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.Never;
            }
            else if (answer.Equals(options[1]))
            { // 15 min
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.FifteenMinutes;
            }
            else if (answer.Equals(options[2]))
            { // 30 min
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.ThirtyMinutes;
            }
            else if (answer.Equals(options[3]))
            { // 1 hour
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.OneHour;
            }
            else if (answer.Equals(options[4]))
            { // 6 hour
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.SixHours;
            }
            else if (answer.Equals(options[5]))
            { // 12 hour
                userSettings.BackgroundUpdateFrequency = UserSettings.UpdateFrequency.TwelveHours;
            }

            // Saved before the label refresh, because UpdateLabelCurrentBackgroundUpdatesSetting
            // reads the frequency back from the repository.
            Phone.Instance.Repository.SaveUserSettings(userSettings);
            UpdateLabelCurrentBackgroundUpdatesSetting();

            // Runs after saving, so it applies whichever frequency is now stored, whether or not
            // the answer matched an option.
            Phone.Instance.BackgroundUpdateManager.SetupBackgroundUpdates(); // update the background updates to use the selected background frequency
        }

        /// <summary>
        /// Maps the stored frequency to its "current" text. A value outside the six handled cases
        /// leaves the label's previous text in place.
        /// </summary>
        void UpdateLabelCurrentBackgroundUpdatesSetting()
        {
            UserSettings userSettings = Phone.Instance.Repository.LoadUserSettings();
            if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.Never)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_Never_Current;
            }
            else if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.FifteenMinutes)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_15min_Current;
            }
            else if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.ThirtyMinutes)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_30min_Current;
            }
            else if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.OneHour)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_1hour_Current;
            }
            else if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.SixHours)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_6hour_Current;
            }
            else if (userSettings.BackgroundUpdateFrequency == UserSettings.UpdateFrequency.TwelveHours)
            {
                LabelCurrentBackgroundUpdatesSetting.Text = translation.AppResource.Phone_Settings_BackgroundFrequency_12hour_Current;
            }
        }
    }
}
