/*
 * Hosts the app's main screen: one page whose XAML grid stacks the menu, early start/end,
 * question, notification and banner views, switching between them by visibility rather than by
 * navigation. The constructor records the page in a static Instance, builds and adds the views,
 * shows the menu, syncs it and starts watch sync. The static helpers that act on the page do
 * nothing while no page exists. Profile selection instead resets the schedule flag, logs in and
 * switches to the master page.
 */
using System;
using galsarex.Core;
using galsarex.UI.Banner;
using galsarex.UI.EarlyStartEnd;
using galsarex.UI.Menu;
using galsarex.UI.Menu.Profile;
using galsarex.UI.Question;
using Xamarin.Forms;

namespace galsarex.UI
{
	public partial class AppPage : ContentPage
    {
        MenuView menuView;
        public EarlyStartEndActivityView earlyStartEndActivityView;
        public QuestionView questionView;
        public Notification.NotificationView notificationView;

        public static AppPage Instance;

        BannerView bannerView;

		public AppPage ()
        {
            // Set first, so the static helpers reach this page as soon as construction starts.
            Instance = this;
            Console.WriteLine("AppPage initialized");
            
			// InitializeComponent creates AppGrid from the XAML, so it must run before
			// AddViewsToGrid adds children to it.
			InitializeComponent ();

		    SetupViews();
		    AddViewsToGrid();

            ShowMainView();
		    UpdateApp();

			Phone.Instance.WatchSyncManager.ActivateWatchSync();
        }

	    private void SetupViews()
	    {
			menuView = new MenuView(this);
			earlyStartEndActivityView = new EarlyStartEndActivityView(this);
			notificationView = new Notification.NotificationView(this);
            bannerView = new BannerView();
            questionView = new QuestionView(this);
	    }

        private void AddViewsToGrid()
        {
			menuView.IsVisible = false;
		    earlyStartEndActivityView.IsVisible = false;
		    notificationView.IsVisible = false;
            questionView.IsVisible = false;
		    bannerView.IsVisible = true;

			// Children added later draw above earlier ones in the same grid cell, so this order
			// puts the banner on top, then the notification, the question and the early start/end
			// view, with the menu at the bottom.
			AppGrid.Children.Add(menuView);
		    AppGrid.Children.Add(earlyStartEndActivityView);
            AppGrid.Children.Add(questionView);
		    AppGrid.Children.Add(notificationView);
			AppGrid.Children.Add(bannerView);

            var bannerManager = new BannerViewManager(bannerView);
        }

        public void ShowMainView()
        {
            menuView.IsVisible = true;
            RefreshLayout();
        }

        public void ShowEarlyStartActivityView()
        {
            // The mode is set before the view becomes visible, so it never appears in its previous
            // mode.
            earlyStartEndActivityView.SetEarlyStart();
            earlyStartEndActivityView.IsVisible = true;
        }

        public void ShowEarlyEndActivityView()
        {
            earlyStartEndActivityView.SetEarlyEnd();
            earlyStartEndActivityView.IsVisible = true;
        }

        public void HideEarlyStartEndActivityView()
        {
            earlyStartEndActivityView.IsVisible = false;
        }

        public void ShowNotificationView()
        {
            notificationView.IsVisible = true;                       
        }

        public void HideNotificationView()
        {
            notificationView.IsVisible = false;            
        }

        public void ShowQuestionView()
        {
            questionView.IsVisible = true;
        }

        public void HideQuestionView()
        {
            questionView.IsVisible = false;
        }

        /// <summary>
        /// Back from the icon or colour page, however it was left, the Android back button closes
        /// the editor again while it is shown.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // With no editor instance the ?. gives null, and null == true is false, so the flag
            // ends up false.
            EditActivity.EditActivityView.EditActivityShown = EditActivity.EditActivityView.GetInstance()?.IsVisible == true;
        }

        void UpdateApp()
        {
            menuView.Sync();
        }

        public void RefreshLayout()
        {
			menuView.Refresh();
        }

        public static void UpdateAppStatic()
        {
            if (Instance != null)
            {
                Instance.UpdateApp();
                Instance.RefreshLayout();
            }
        }

        public static void RefreshLayoutStatic()
        {
            if (Instance != null)
            {
                Instance.RefreshLayout();
            }
        }

        public static void OnProfileSelectedStatic()
        {
            // Runs in this order: mark the schedule as not updated, log in, switch to the master
            // page, then notify ProfileView.
            Phone.Instance.DaltavioSchedule.UpdatedSchedule = false;
            Phone.Instance.ApplicationStateManager.Login();
            PageManager.Instance().SwitchToMasterPage(true);
            Menu.Profile.ProfileView.OnProfileSelected();
        }

		public static void ShowEarlyStartActivityViewStatic()
		{
		    if (Instance != null)
		    {
                Instance.ShowEarlyStartActivityView();
            }
		}

        public static void ShowEarlyEndActivityViewStatic()
        {
            if (Instance != null)
            {
                Instance.ShowEarlyEndActivityView();                
            }
        }        
    }
}
