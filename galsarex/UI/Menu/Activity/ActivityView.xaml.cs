/*
 * Hosts three activity panels stacked in one grid cell and switches among them by visibility, so
 * at most one panel shows at a time, with a loading view as the fallback. ShowCurrentActivity and
 * ShowNextActivity fill their panel, show it and hide the loading view. ShowNoActivity shows the
 * empty panel only once the phone's schedule has been updated; otherwise it shows the spinner and
 * asks the owning menu to display this view. The panels must be created before AddViewsToGrid adds
 * them.
 */
using common.Core;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Menu.Activity
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class ActivityView : ContentView
    {
        public CurrentActivityContentView currentActivityContentView;
        public NextActivityContentView nextActivityContentView;
        public NoActivityContentView noActivityContentView;
        /// <summary>
        /// Owning menu, used only to bring this view forward while it is loading.
        /// </summary>
        private MenuView menuView;

        public ActivityView(MenuView menuView)
        {
            this.menuView = menuView;
            // Must run before AddViewsToGrid so ActivityGrid exists.
            InitializeComponent();
            currentActivityContentView = new CurrentActivityContentView();
            nextActivityContentView = new NextActivityContentView();
            noActivityContentView = new NoActivityContentView();
            AddViewsToGrid();
        }

        private void AddViewsToGrid()
        {
            // All three panels share cell (0,0) and overlap, so the Show methods must hide the
            // other two each time.
            ActivityGrid.Children.Add(currentActivityContentView, 0, 0);
            ActivityGrid.Children.Add(nextActivityContentView, 0, 0);
            ActivityGrid.Children.Add(noActivityContentView, 0, 0);
        }

        internal void ShowCurrentActivity(DaltavioActivity currentActivity)
        {
            currentActivityContentView.Update(currentActivity);
            currentActivityContentView.IsVisible = true;
            nextActivityContentView.IsVisible = false;
            noActivityContentView.IsVisible = false;
            HideLoadingView();
        }

        internal void ShowNextActivity(DaltavioActivity nextActivity)
        {
            nextActivityContentView.SetNextActivity(nextActivity);
            currentActivityContentView.IsVisible = false;
            nextActivityContentView.IsVisible = true;
            noActivityContentView.IsVisible = false;
            HideLoadingView();
        }

        public void ShowNoActivity()
        {
            currentActivityContentView.IsVisible = false;
            nextActivityContentView.IsVisible = false;
            noActivityContentView.RefreshLabels();
            // Until the schedule reports an update, having no activity may only mean data has not
            // arrived, so the spinner shows instead of the empty panel.
            if (Phone.Instance.DaltavioSchedule.UpdatedSchedule)
            {
                HideLoadingView();
                noActivityContentView.IsVisible = true;
            }
            else
            {
                ShowLoadingView();
                noActivityContentView.IsVisible = false;
            }
        }

        private void ShowLoadingView()
        {
            LoadingView.IsVisible = true;
            LoadingIndicator.IsRunning = true;
            menuView.ShowActivityView();
        }

        private void HideLoadingView()
        {
            LoadingView.IsVisible = false;
            LoadingIndicator.IsRunning = false;
        }

        public void OnLogout()
        {
            // Only the current and next panels are cleared here.
            currentActivityContentView.OnLogout();
            nextActivityContentView.OnLogout();
        }

    }
}
