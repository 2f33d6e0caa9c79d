/*
 * Sizes and fills a square panel that shows an activity icon. The constructor works out a side
 * length from the phone width and applies it to both InnerStackLayout and IconGrid. When an
 * activity is set, the icon grid is refreshed and the early-end button is shown only if that
 * activity allows it. Both button taps are passed on to static AppPage methods.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using common.Core;

namespace galsarex.UI.Menu.Activity {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIconView : ContentView {
        /// <summary>
        /// Default side length, kept when the phone width is 1 or less.
        /// </summary>
        private float imageSize = 200;

        public ActivityIconView() {
            InitializeComponent();
            SetImageLayouts();

            IconGrid.RequestDownload = true;
        }

        private void SetImageLayouts() {
            // A width of 700 gives 700*3/7 = 300, and a width of 350 gives 350*4/7 = 200. A width
            // of exactly 500 falls into the 4/7 branch.
            if(500 < Phone.Instance.Width) {
                imageSize = Phone.Instance.Width * 3f / 7;
            } else if(1 < Phone.Instance.Width) {
                imageSize = Phone.Instance.Width * 4f / 7;
            }

            InnerStackLayout.WidthRequest = imageSize;
            InnerStackLayout.HeightRequest = imageSize;
            IconGrid.WidthRequest = imageSize;
            IconGrid.HeightRequest = imageSize;
            // InnerStackLayout's WidthRequest is set twice.
            InnerStackLayout.WidthRequest = imageSize;
        }

        internal void UpdateCurrentActivityIcon(DaltavioActivity currentActivity) {
            IconGrid.SoftUpdate(currentActivity);

            // The start button is hidden whenever an activity is shown, whatever that activity's
            // settings are.
            StartActivityButton.IsVisible = false;
            EndActivityButton.IsVisible = currentActivity.AllowEarlyEnd;
        }

        void OnStartActivityButtonClicked(System.Object sender, System.EventArgs args) {
            AppPage.ShowEarlyStartActivityViewStatic();
        }

        void OnEndActivityButtonClicked(System.Object sender, System.EventArgs args) {
            AppPage.ShowEarlyEndActivityViewStatic();
        }

        public void ShowDefaultIcon() {
            // The reset is queued onto the main thread, so callers running off the UI thread can
            // use this method.
            Device.BeginInvokeOnMainThread(() => {
                IconGrid.ShowDefaultIcon();
            });
        }
    }
}
