/*
 * Bottom tab menu that switches between an activity view, a schedule view and a profile view by
 * toggling their visibility, along with matching active and inactive button images and label
 * colors. The constructor stores itself as the static instance and adjusts the bottom row. It then
 * builds the floating add button and a full-screen edit overlay, creates the three views, shows
 * the activity tab, and starts an update thread and a SyncManager for the activity and schedule
 * views. The add button is shown only to admin users. Tapping it opens the editor, and on the
 * schedule tab the editor is prefilled from the schedule's date. The static instance gives
 * OnLogout and GetInstance access to the most recently built menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using galsarex.Core;
using galsarex.UI.Menu.Activity;
using galsarex.UI.Menu.Schedule;
using galsarex.UI.EditActivity;
using galsarex.UI.Menu.Profile;
using galsarex.translation;
using common.Core;

namespace galsarex.UI.Menu {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuView : ContentView {
        /// <summary>
        /// Height of the bottom menu, which the add button's vertical constraint subtracts. It
        /// grows from 55 to 80 on iPhones with a curved top.
        /// </summary>
        private int bottomMenuHeight = 55;

        ActivityView ActivityView;
        public ScheduleView ScheduleView;
        ProfileView ProfileView;
        EditActivityView editActivityView;
        AppPage appPage;

        /// <summary>
        /// Set in the constructor, and replaced if another MenuView is built later.
        /// </summary>
        private static MenuView instance;

        /// <summary>
        /// After any Show*View call, exactly one of these three flags is true. The tab handlers use
        /// them to skip switching to a tab that is already shown.
        /// </summary>
        public bool activityViewShown;
        public bool scheduleViewShown;
        public bool profileViewShown;

        private ApplicationUpdateThread applicationUpdateThread;

        private Image addActivityImage;

        public MenuView(AppPage appPage) {
            this.appPage = appPage;

            InitializeComponent();

            instance = this;

            // The layout constraint reads bottomMenuHeight each time layout runs, so the extra 25
            // is picked up there.
            SetupMenuHeight();
            // This creates addActivityImage, which Sync and Refresh read without a null check.
            SetupAddActivityButton();

            ActivityView = new ActivityView(this);
            ScheduleView = new ScheduleView(this);
            ProfileView = new ProfileView();

            SetupTextFields();
            AddViewsToMenuGrid();
            // On a first visit by an admin, this also schedules the onboarding popup.
            ShowActivityView();

            applicationUpdateThread = new ApplicationUpdateThread(ActivityView, ScheduleView);

            // The SyncManager is constructed here but the reference is not kept.
            new SyncManager(ActivityView, ScheduleView, applicationUpdateThread);
        }

        private void SetupMenuHeight() {
            if(Phone.Instance.IsIPhone() && Phone.Instance.HasCurvedTop) {
                const int heightAdded = 25;
                // Row 2 of MenuGrid gets a fixed height of 25, and the same amount is added to
                // bottomMenuHeight.
                MenuGrid.RowDefinitions[2].Height = new GridLength(heightAdded);

                bottomMenuHeight += heightAdded;
            }
        }

        private void SetupTextFields() {
            LabelSyncButton.Text = AppResource.Phone_ActivityView_RightNow;
            LabelScheduleButton.Text = AppResource.Phone_ActivityView_MyDay;
            LabelProfileButton.Text = AppResource.Phone_ActivityView_Me;
        }

        private void AddViewsToMenuGrid() {
            MenuGrid.Children.Add(ActivityView);
            MenuGrid.Children.Add(ScheduleView);
            MenuGrid.Children.Add(ProfileView);
        }

        /// <summary>
        /// The handler switches to the activity tab only if needed, but it always syncs and
        /// reapplies the label texts.
        /// </summary>
        void OnSyncButtonClicked(System.Object sender, System.EventArgs args) {
            if(!activityViewShown) {
                ShowActivityView();
            }

            Sync();
            SetupTextFields();
        }

        void OnScheduleButtonClicked(System.Object sender, System.EventArgs args) {
            if(!scheduleViewShown) {
                ShowScheduleView();
            }

            // This jumps back to today even when the schedule tab was already showing.
            ScheduleView.ShowToday();
            SetupTextFields();
        }

        void OnProfileButtonClicked(System.Object sender, System.EventArgs args) {
            if(!profileViewShown) {
                ShowProfileView();
            }
        }

        public void ShowActivityView() {
            activityViewShown = true;
            scheduleViewShown = false;
            profileViewShown  = false;

			ButtonSyncActive.IsVisible = true;
			ButtonSyncInactive.IsVisible = false;
            ButtonScheduleActive.IsVisible = false;
			ButtonScheduleInactive.IsVisible = true;
            ButtonProfileActive.IsVisible = false;
			ButtonProfileInactive.IsVisible = true;

			// The selected tab's label uses 428DFF and the other two use 4c4a44. ShowScheduleView
			// and ShowProfileView follow the same pattern.
			LabelSyncButton.TextColor = Color.FromHex("428DFF");
			LabelScheduleButton.TextColor = Color.FromHex("4c4a44");
			LabelProfileButton.TextColor = Color.FromHex("4c4a44");

            ActivityView.IsVisible = true;
            ScheduleView.IsVisible = false;
            ProfileView.IsVisible = false;

            // The add button is shown on the activity and schedule tabs only for admin users. For
            // non-admins it keeps its previous visibility.
            if(null != addActivityImage && AdminManager.Instance().IsAdminUser())
                addActivityImage.IsVisible = true;

            // FirstTimeVisit writes its key as it returns true, so the popup is scheduled once per
            // Properties store. The timer waits 2 seconds and runs a single time.
            if(FirstTimeVisit())
                Device.StartTimer(TimeSpan.FromSeconds(2), () => {
                    ShowOnboardingHelpPopup();
                    return false; // True = Repeat again, False = Stop the timer
                });  
        }

        async void ShowOnboardingHelpPopup() {
            var title = AppResource.Phone_Onboarding_Popup_Header;
            var text = AppResource.Phone_Onboarding_Popup_Content;
            var yes = AppResource.Phone_Onboarding_Popup_Yes;
            var no = AppResource.Phone_Onboarding_Popup_No;

            // DisplayAlert returns true when the accept button is pressed, and the "no" text is
            // passed as accept. A false result therefore means the "yes" button was tapped, which
            // opens the onboarding page.
            bool result = await Application.Current.MainPage.DisplayAlert(title, text, no, yes);
            if(!result) {
                PageManager.Instance().SwitchToOnboardingPage();
            }
        }

        public void ShowScheduleView() {
            activityViewShown = false;
            scheduleViewShown = true;
            profileViewShown  = false;

			ButtonSyncActive.IsVisible = false;
			ButtonSyncInactive.IsVisible = true;
			ButtonScheduleActive.IsVisible = true;
			ButtonScheduleInactive.IsVisible = false;
			ButtonProfileActive.IsVisible = false;
			ButtonProfileInactive.IsVisible = true;

			LabelSyncButton.TextColor = Color.FromHex("4c4a44");
			LabelScheduleButton.TextColor = Color.FromHex("428DFF");
			LabelProfileButton.TextColor = Color.FromHex("4c4a44");

            ActivityView.IsVisible = false;
            ScheduleView.IsVisible = true;
            ProfileView.IsVisible = false;

            if(null != addActivityImage && AdminManager.Instance().IsAdminUser())
                addActivityImage.IsVisible = true;
        }

        private void ShowProfileView() {
            activityViewShown = false;
            scheduleViewShown = false;
            profileViewShown  = true;

			ButtonSyncActive.IsVisible = false;
			ButtonSyncInactive.IsVisible = true;
			ButtonScheduleActive.IsVisible = false;
			ButtonScheduleInactive.IsVisible = true;
			ButtonProfileActive.IsVisible = true;
			ButtonProfileInactive.IsVisible = false;

			LabelSyncButton.TextColor = Color.FromHex("4c4a44");
			LabelScheduleButton.TextColor = Color.FromHex("4c4a44");
			LabelProfileButton.TextColor = Color.FromHex("428DFF");

            // The profile content is refreshed before the profile view becomes visible.
            ProfileView.UpdateContent();

            ActivityView.IsVisible = false;
            ScheduleView.IsVisible = false;
            ProfileView.IsVisible = true;

            // The add button is hidden on the profile tab, even for admin users.
            if(null != addActivityImage)
                addActivityImage.IsVisible = false;
        }

		public void Sync () {
            SyncManager.OnApplicationSync();
            // Admin status is checked again after a sync or refresh, and the button follows the
            // result.
            addActivityImage.IsVisible = AdminManager.Instance().IsAdminUser();
        }

        public void Refresh () {
            // Refresh starts the update thread, whereas Sync goes through SyncManager.
            applicationUpdateThread.StartUpdateThread();
            addActivityImage.IsVisible = AdminManager.Instance().IsAdminUser();
        }

        private void SetupAddActivityButton() {
            // With a parent of 400 by 800 and a bottomMenuHeight of 55, the button sits at x =
            // 400-60-10-2 = 328 and y = 800-60-10-55 = 675, with a size of 60 by 60.
            int buttonSize = 60;
            int buttonDistance = 10;
            TapGestureRecognizer gesture = new TapGestureRecognizer();
            gesture.Tapped += (s, e) => {
                OnAddActivityTapped();
            };

            addActivityImage = new Image {
                HeightRequest =  buttonSize,
                WidthRequest =  buttonSize,
                Source = "ButtonIcons/button_blue_add.png",
                IsVisible = AdminManager.Instance().IsAdminUser(),
            };
            addActivityImage.GestureRecognizers.Add(gesture);

            MenuRelativeLayout.Children.Add(addActivityImage,
              Constraint.RelativeToParent((parent) => {
                  return parent.Width - buttonSize - buttonDistance - 2;
              }),
              Constraint.RelativeToParent((parent) => {
                  return parent.Height - buttonSize - buttonDistance - bottomMenuHeight;
              }),
              Constraint.RelativeToParent((parent) => {
                  return buttonSize;
              }),
              Constraint.RelativeToParent((parent) => {
                  return buttonSize;
              })
            );

            // This full-size overlay is hidden at first and is added after the button, so it sits
            // above the button when shown.
            editActivityView = new EditActivityView(this);
            editActivityView.IsVisible = false;
            MenuRelativeLayout.Children.Add(editActivityView,
                Constraint.RelativeToParent((parent) => {
                    return 0;
                }),
                Constraint.RelativeToParent((parent) => {
                    return 0;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Width;
                }),
                Constraint.RelativeToParent((parent) => {
                    return parent.Height;
                })
            );
        }

        void OnAddActivityTapped() {
            // If the schedule shows day D and the current hour is 14, the editor opens from D
            // 14:00 to D 15:00. Minutes are dropped because only the hour is added to midnight.
            if(scheduleViewShown) {
                DateTime scheduleDate = ScheduleView.ScheduleHeader.GetCurrentDate();
                DateTime onlyDateDay = scheduleDate.Date;
                DateTime soonOnSameDayAsSchedule = onlyDateDay.AddHours(DateTime.Now.Hour);

                editActivityView.LaunchAddActivityEditor(soonOnSameDayAsSchedule, soonOnSameDayAsSchedule.AddHours(1));
            } else {
                // Outside the schedule tab, the editor opens with its own default times.
                editActivityView.LaunchAddActivityEditor();
            }

            ShowEditActivityView();
        }

        /// <summary>
        /// Opens the same overlay for an existing activity instead of a new one.
        /// </summary>
        internal void OnEditActivityViewTapped(DaltavioActivity activity) {
            editActivityView.LaunchUpdateActivityEditor(activity);
            ShowEditActivityView();
        }

        public void ShowEditActivityView() {
            editActivityView.Show();
        }

        public void HideEditActivityView() {
            editActivityView.Hide();
        }

		/// <summary>
		/// This does nothing if no MenuView has been built. Otherwise the activity and schedule
		/// views are reset on the main thread.
		/// </summary>
		public static void OnLogout() {
            if(null != instance) {
                Device.BeginInvokeOnMainThread(() => {
                    instance.ActivityView.OnLogout();
                    instance.ScheduleView.OnLogout();
                });
            }
		}

        /// <summary>
        /// Non-admin users never get the popup, and the key is never written for them.
        /// </summary>
        private bool FirstTimeVisit() {
			bool isAdminUser = AdminManager.Instance().IsAdminUser();
			if(!isAdminUser) {
				return false;
			}

            // The key is stored in the application Properties dictionary. Once it has been added,
            // later calls return false.
            string firstTimeKey = "galsarex.firsttimevist.menuview"; 
			if(Xamarin.Forms.Application.Current.Properties.ContainsKey(firstTimeKey)) {
				Console.WriteLine("MenuView - The menu has been visited before. Skipping popup");
           		return false;
            }
				
			Console.WriteLine("MenuView - The menu is visited for the first time. Launch popup");

			App.Current.Properties.Add(firstTimeKey, true);
            return true;
        }

        /// <summary>
        /// Returns null until the first MenuView constructor has run.
        /// </summary>
        public static MenuView GetInstance() {
            return instance;
        }
    }
}
