/*
 * Shows and edits the user's banner-notification and vibration settings. The constructor fills in
 * localized texts and then copies the stored settings into the switches. Each switch handler loads
 * the settings from RepositoryPhone, changes one field and saves the whole object back. Banner
 * handlers then recompute the "deactivate all" switch and call SetupNotifications on the phone's
 * notification manager, while vibration handlers only save. The "deactivate all" switch is kept on
 * exactly when all four banner switches are off.
 */
using System;

using galsarex.Storage;
using galsarex.Tools;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using AppResource = galsarex.translation.AppResource;

namespace galsarex.UI.Menu.Profile.ProfileSettings
{
	public partial class NotificationSettingsPage : ContentPage
	{
		public NotificationSettingsPage()
		{
            // InitializeComponent must run first, because it creates the named elements that both
            // setup methods write to.
            InitializeComponent();
            
            SetupTextFields();
	        SetupSettings();
	    }


        /**
          Setups all the text in the view's different fields 
        */
        private void SetupTextFields()
        {
            string title = AppResource.Phone_ProfileView_NotificationSettings;
            Title = title;
            // The same localized title goes to the page Title and to the header of the custom
            // navigation bar.
            NotificationSettingsPageNavigationBar.SetHeaderText(title);

            LabelNotificationsDescription.Text = AppResource.Phone_SettingsPage_HeadDescription;
            LabelDeactivateAllNotifications.Text = AppResource.Phone_SettingsPage_DeactivateAll;
            LabelShowNotificationsReminder.Text = AppResource.Phone_SettingsPage_Reminder;
            LabelShowNotificationsStart.Text = AppResource.Phone_SettingsPage_Start;
            LabelShowNotificationsHalfway.Text = AppResource.Phone_SettingsPage_Halfway;
            LabelShowNotificationsDone.Text = AppResource.Phone_SettingsPage_Done;
            LabelVibrationsHeader.Text = AppResource.Phone_SettingsPage_VibrationsHeader;
            LabelVibrationsDescription.Text = AppResource.Phone_SettingsPage_VibrationsDescription;
            LabelAllowVibrationsWithinApp.Text = AppResource.Phone_SettingsPage_AllowInternalVibrations;
            LabelAllowVibrationsOutsiteApp.Text = AppResource.Phone_SettingsPage_AllowExternalVibrations;
            
            // On tablets the vibration rows are hidden, but SetupSettings still sets their
            // switches from storage.
            if (Device.Idiom == TargetIdiom.Tablet) {
                HideVibrationSettings();
            }
        }


        /**
            Since tablets can't vibrate, we need to hide the settings related to that
        */ 
        private void HideVibrationSettings() 
        {
            // Hides the header, the description, the divider and both vibration rows; on phones
            // nothing is hidden.
            LabelVibrationsHeader.IsVisible = false;
            LabelVibrationsDescription.IsVisible = false;
            GridNotificationsVibrationsDivider.IsVisible = false;
            GridVibrations1.IsVisible = false;
            GridVibrations2.IsVisible = false;
        }


        /**
         *  Load all user settings and sets them in the UI
         */
        public void SetupSettings()
        {
            // Reads a fresh copy of the stored settings; this method itself saves nothing.
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            
            // Assigning IsToggled raises a switch's Toggled event when the value changes, so any
            // handler attached to that event also runs here.
            SwitchAllowActivityDoneBannerNotifications.IsToggled = settings.AllowActivityDoneBannerNotifications;
            SwitchAllowActivityHalfwayBannerNotifications.IsToggled = settings.AllowActivityHalfwayBannerNotifications;	
            SwitchAllowActivityReminderBannerNotifications.IsToggled = settings.AllowActivityReminderBannerNotifications;	
            SwitchAllowActivityStartedBannerNotifications.IsToggled = settings.AllowActivityStartBannerNotifications;
            SwitchAllowVibrationsWithinApp.IsToggled = settings.AllowInternalVibrations;	
            SwitchAllowVibrationsOutsiteApp.IsToggled = settings.AllowExternalVibrations;

            // The master switch has no stored value of its own; it is derived from the four banner
            // switches.
            UpdateSwitchDeactivateAllBannerNotifications();
        }


        /**
          Event handler for deativating all notifications
        */ 
        void OnSwitchDeactivateAllBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchDeactivateAllBannerNotificationsToggled , " + e.Value.ToString());
            
            // Turning the master switch off while all four banner switches are off is refused: the
            // switch is put back on, and the handler returns without calling SetupNotifications.
            if (!e.Value && !SwitchAllowActivityDoneBannerNotifications.IsToggled && !SwitchAllowActivityHalfwayBannerNotifications.IsToggled && !SwitchAllowActivityReminderBannerNotifications.IsToggled && !SwitchAllowActivityStartedBannerNotifications.IsToggled) {
                SwitchDeactivateAllBannerNotifications.IsToggled = true;
                return;
            }


            // Turning it on disables all four banner kinds in storage before the switches are
            // flipped, so any handlers those flips trigger find the stored values already false.
            if (e.Value) {
                // Save in user settings
                common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
                settings.AllowActivityDoneBannerNotifications = false;
                settings.AllowActivityHalfwayBannerNotifications = false;
                settings.AllowActivityReminderBannerNotifications = false;
                settings.AllowActivityStartBannerNotifications = false;
                RepositoryPhone.Instance.SaveUserSettings(settings);

                // Update switch element
                SwitchAllowActivityDoneBannerNotifications.IsToggled = false;
                SwitchAllowActivityHalfwayBannerNotifications.IsToggled = false;                
                SwitchAllowActivityReminderBannerNotifications.IsToggled = false;
                SwitchAllowActivityStartedBannerNotifications.IsToggled = false;
            }
            // Reached when the master switch was turned on, or turned off while at least one
            // banner switch is on; in the second case no setting changes here.
            Phone.Instance.NotificationManager.SetupNotifications();
		}


        /**
           Event handler for "allow activity banner started" switch 
        */
        void OnSwitchAllowActivityStartedBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchDeactivateActivityStartedBannerNotificationsToggled , " + e.Value.ToString());

            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowActivityStartBannerNotifications = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);

            // Update switch element
            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }


        /**
           Event handler for "allow activity banner done" switch 
        */
		void OnSwitchAllowActivityDoneBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityDoneBannerNotificationsToggled , " + e.Value.ToString());
            
            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowActivityDoneBannerNotifications = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);
            
            // Update switch element
            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }


        /**
           Event handler for "allow activity halfway banner notification" - switch 
        */ 
        void OnSwitchAllowActivityHalfwayBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityHalfwayBannerNotificationsToggled , " + e.Value.ToString());

            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowActivityHalfwayBannerNotifications = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);
            
            // Update switch element
            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }
	

        /**
           Event handler for "allow activity banner reminder" switch 
        */ 
        void OnSwitchAllowActivityReminderBannerNotificationsToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowActivityReminderBannerNotificationsToggled , " + e.Value.ToString());

            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowActivityReminderBannerNotifications = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);
            
            // Update switch element
            UpdateSwitchDeactivateAllBannerNotifications();
            Phone.Instance.NotificationManager.SetupNotifications();
        }


        /**
           Method for updating the "deactivate all banner notification" switch 
        */
        private void UpdateSwitchDeactivateAllBannerNotifications()
        {
            // The master switch is on exactly when none of the four banner switches is on; for
            // example, with only the reminder switch on, it is set off.
            if (SwitchAllowActivityDoneBannerNotifications.IsToggled || SwitchAllowActivityHalfwayBannerNotifications.IsToggled || SwitchAllowActivityReminderBannerNotifications.IsToggled || SwitchAllowActivityStartedBannerNotifications.IsToggled)
            {
                SwitchDeactivateAllBannerNotifications.IsToggled = false;
            }
            else 
            {
                // If this change raises the master switch's handler with true, that handler writes
                // all four flags as false again, which matches the switches already being off.
                SwitchDeactivateAllBannerNotifications.IsToggled = true;
            }
        }


        /**
           Event handler for "allow internal vibrations" switch 
        */
        void OnSwitchAllowVibrationsWithinAppToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowVibrationsWithinAppToggled , " + e.Value.ToString());
            
            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowInternalVibrations = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);
        }


        /**
           Event handler for "allow external (i.e. when app is on background) vibrations" switch 
        */
        void OnSwitchAllowVibrationsOutsiteAppToggled(object sender, ToggledEventArgs e)
        {
            System.Console.WriteLine("SettingsPage - OnSwitchAllowVibrationsOutsiteAppToggled , " + e.Value.ToString());
            
            // Save in user settings
            common.Storage.UserSettings settings = RepositoryPhone.Instance.LoadUserSettings();
            settings.AllowExternalVibrations = e.Value;
            RepositoryPhone.Instance.SaveUserSettings(settings);
        }
    }
}
