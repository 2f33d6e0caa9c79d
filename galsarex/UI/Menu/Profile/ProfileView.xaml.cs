/*
 * Profile screen that shows the user's rights and name and offers rows for settings, shortcuts and
 * logout. The constructor stores itself in a static field, so the static OnProfileSelected can
 * refresh the most recently created view on the main thread. Setup fills the fixed texts once and
 * adjusts the rights image margin on iPhone. UpdateContent sets the rights icon and label, shows
 * or hides rows by admin status and platform, and fills in the current profile name. Each tap
 * handler logs the tap and then navigates through PageManager, rates the app, opens Facebook or
 * logs out.
 */
using System;
using galsarex.Core;
using galsarex.UI.Menu.Profile.ProfileSettings;
using galsarex.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Menu.Profile
{
    public partial class ProfileView : ContentView
    {
        /// <summary>
        /// Holds the most recently constructed view; each new instance replaces it. Until the first
        /// one is built it is null, so OnProfileSelected does nothing.
        /// </summary>
        static ProfileView instance;

        public ProfileView()
        {
            InitializeComponent();
            instance = this;
            Setup();
        }

        public static void OnProfileSelected()
        {
            if (ProfileView.instance != null)
            {
                // UpdateContent changes view properties, so it is queued on the main thread, and
                // callers on any thread can trigger a refresh.
                Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        ProfileView.instance.UpdateContent();
                    }
                );
            }
        }

        private void Setup()
        {
            SettingsHeaderLabel.Text = translation.AppResource.Phone_ProfileView_SettingsHeader;
            NotificationsSettingsLabel.Text = translation.AppResource.Phone_ProfileView_NotificationSettings;
            SyncSettingsLabel.Text = translation.AppResource.Phone_ProfileView_SyncSettings;
            ChangeUniverseLabel.Text = translation.AppResource.Phone_ProfileView_ChangeUniverse;
            VisitWebpageLabel.Text = translation.AppResource.Phone_ProfileView_VisitWebpage;
            LinkFacebookLabel.Text = translation.AppResource.Phone_ProfileView_ContactUs;
            ShortcutsHeaderLabel.Text = translation.AppResource.Phone_ProfileView_ShortcutsHeader;
            TryOnboardingLabel.Text = translation.AppResource.Phone_ProfileView_GoToOnboarding;
            RateDaltavioLabel.Text = translation.AppResource.Phone_ProfileView_RateDaltavio;
            LogoutLabel.Text = translation.AppResource.Phone_ProfileView_Logout;

            // On iPhone the rights image gets a top margin of 35 when the device has a curved top
            // and 10 otherwise; other platforms keep the margin set in XAML.
            if (Phone.Instance.IsIPhone()) {
                if (Phone.Instance.HasCurvedTop) {
                    UserRightsImage.Margin = new Thickness(0, 35, 0, 0);
                } else {
                    UserRightsImage.Margin = new Thickness(0, 10, 0, 0);
                }
            }
        }

        /* PUBLIC METHODS */
        public void UpdateContent()
        {
            // Admins get the edit icon, the edit-rights text and the four admin rows. Other users
            // get the eye icon, the viewer text and those rows hidden. Each row and its divider
            // are toggled together.
            var isAdmin = AdminManager.Instance().IsAdminUser();
            if (isAdmin)
            {
                UserRightsImage.Source = "Other/other_material_edit_black.png";
                UserRightsLabel.Text = translation.AppResource.Phone_ProfileView_EditRights;

                ChangeUniverseDividerBoxView.IsVisible = true;
                ChangeUniverseGrid.IsVisible = true;

                RateDaltavioGrid.IsVisible = true;
                RateDaltavioDividerBoxView.IsVisible = true;

                LinkFacebookGrid.IsVisible = true;
                LinkFacebookDividerBoxView.IsVisible = true;

                TryOnboardingGrid.IsVisible = true;
                TryOnboardingDividerBoxView.IsVisible = true;
            }
            else
            {
                UserRightsImage.Source = "Other/other_material_eye_black.png";
                UserRightsLabel.Text = translation.AppResource.Phone_ProfileView_ViewerRights;

                ChangeUniverseDividerBoxView.IsVisible = false;
                ChangeUniverseGrid.IsVisible = false;

                RateDaltavioGrid.IsVisible = false;
                RateDaltavioDividerBoxView.IsVisible = false;

                LinkFacebookGrid.IsVisible = false;
                LinkFacebookDividerBoxView.IsVisible = false;

                TryOnboardingGrid.IsVisible = false;
                TryOnboardingDividerBoxView.IsVisible = false;
            }

            // Needs both conditions: for example, an admin on iPhone or a non-admin on Android has
            // the webpage row hidden.
            if (isAdmin && Phone.Instance.IsAndroid())
            {
                VisitWebpageGrid.IsVisible = true;
                VisitWebpageDividerBoxView.IsVisible = true;
            }
            else
            {
                VisitWebpageGrid.IsVisible = false;
                VisitWebpageDividerBoxView.IsVisible = false;
            }
            
            var currentProfileName = Phone.Instance.ProfileManager.GetCurrentProfileName();
            // When the name is null, the error is logged and the label is cleared, so a name from
            // an earlier profile does not stay on screen.
            if (currentProfileName != null)
            {
                UserNameLabel.Text = currentProfileName;
            }
            else
            {
                System.Console.WriteLine("ProfileView - >> ERROR << - Could not retrieve current profile name");
                UserNameLabel.Text = "";
            }
        }

        /* ON-CLICK */
        private void OnNotificationSettingsTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Notification Settings tapped");
            // Opens the page modally on iPhone and non-modally on every other platform; the Sync
            // Settings row follows the same rule.
            var useModal = Phone.Instance.IsIPhone();
            PageManager.Instance().SwitchToFromMainPage(new NotificationSettingsPage(), useModal);
        }

        private void OnTryOnboardingTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Try Onboarding tapped");
            PageManager.Instance().SwitchToOnboardingPage();
        }

        private void OnSyncSettingsTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Sync Settings tapped");

            var useModal = Phone.Instance.IsIPhone();
            PageManager.Instance().SwitchToFromMainPage(new SyncSettingsPage(), useModal);
        }

        private void OnChangeUniverseTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Change Universe tapped");

            PageManager.Instance().SwitchToProfileSelectPage(false);
        }

        private void OnVisitWebpageTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Visit webpage tapped");
            PageManager.Instance().SwitchToWebPagePortal();
        }

        private void OnRateDaltavioTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Rate Daltavio tapped");

            // On a platform that is neither Android nor iPhone, the tap does nothing beyond
            // logging.
            if (Phone.Instance.IsAndroid())
            {
                AppRateHandler.RateApp();
            } 
            else if (Phone.Instance.IsIPhone())
            {
                // The iPhone path needs the app page as the parent for the parental gate. If it is
                // null, the error is logged and no rating is attempted.
                if (AppPage.Instance == null)
                {
                    System.Console.WriteLine("ProfileView - >> ERROR << - Failed to rate app as app page instance is null");
                    return;
                }
                AppRateHandler.RateAppWithParentalGate(AppPage.Instance);
            }
        }

        private async void OnLinkFacebookTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Link Facebook tapped");
            await FacebookVisiter.VisitFacebookPage();
        }

        private void OnRecommendDaltavioTapped(object sender, EventArgs args)
        {
            // This handler only logs; it triggers no other action.
            System.Console.WriteLine("ProfileView - On Recommend Daltavio tapped");
        }

        private void OnLogoutTapped(object sender, EventArgs args)
        {
            System.Console.WriteLine("ProfileView - On Logout tapped");
            // Order: the state manager logs out, is then told the logout was voluntary, and only
            // after that does the app switch to the login page.
            Phone.Instance.ApplicationStateManager.LogOut();
            Phone.Instance.ApplicationStateManager.OnVoluntaryLogOut();
            PageManager.Instance().SwitchToLoginPage(true);
        }

    }
}
