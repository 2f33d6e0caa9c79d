/*
 * Shows one transient message banner at a time by jumping a grid its full height above its resting
 * spot, sliding it down, holding it, then sliding it back up. The constructor stores itself in a
 * static field, so the static ShowMessage reaches the most recently constructed instance; if none
 * exists yet, messages are dropped. IsActive is the shared gate. It is set when a message is
 * accepted and cleared only after the slide out plus a further move-length delay, so requests
 * arriving in between are discarded rather than queued.
 */
using System;
using Xamarin.Forms;

namespace galsarex.UI.Banner
{
    public class BannerViewManager
    {
        /// <summary>
        /// Length of each slide, in and out, and also the delay after the slide out before IsActive
        /// clears.
        /// </summary>
        uint moveDurationMilliSeconds;
        /// <summary>
        /// Time from the start of the slide in to the start of the slide out. It must not drop
        /// below moveDurationMilliSeconds, because the uint subtraction in MoveBannerDown would
        /// otherwise wrap.
        /// </summary>
        uint totalAnimationDurationMilliSeconds;

        private readonly BannerView bannerView;
        private readonly Grid bannerGrid;
        private readonly Label banner;

        /// <summary>
        /// Holds the last instance constructed, so each new BannerViewManager replaces the one
        /// ShowMessage uses.
        /// </summary>
        static BannerViewManager bannerViewManager;

        bool IsActive;

        public BannerViewManager(BannerView bannerView)
        {
            this.bannerView = bannerView;
            this.bannerGrid = bannerView.GetBannerGrid();
            this.banner = bannerView.GetLabelBanner();
            moveDurationMilliSeconds = 700;
            totalAnimationDurationMilliSeconds = 4000;
            bannerViewManager = this;
        }

        public static void ShowMessage(String message, BannerType type)
        {
            if (bannerViewManager != null)
            {
                bannerViewManager.InvokeBannerMessage(message, type);
            }
        }

        private void InvokeBannerMessage(String message, BannerType type)
        {
            // A message that arrives while another is up is dropped, not queued.
            if (BannerCurrentlyShowing())
            {
                return;
            }
            // Active from here, so a second request before the slide starts is discarded too.
            IsActive = true;

            Device.BeginInvokeOnMainThread(() =>
            {
                // Each type sets its own colors and duration. The duration is rewritten on every
                // call, so no earlier message's value carries over.
                if (type == BannerType.Alert)
                {
                    bannerGrid.BackgroundColor = Color.FromHex("#ECA259");
                    banner.TextColor = Color.FromHex("#7A542E");
                    totalAnimationDurationMilliSeconds = 4000;
                }   

                if (type == BannerType.Hint)
                {
                    bannerGrid.BackgroundColor = Color.FromHex("#F6F9FC");
                    banner.TextColor = Color.FromHex("#404040");
                    totalAnimationDurationMilliSeconds = 4000;
                }

                if (type == BannerType.Success)
                {
                    bannerGrid.BackgroundColor = Color.FromHex("#428DFF");
                    banner.TextColor = Color.White;
                    totalAnimationDurationMilliSeconds = 3000;
                }


                banner.Text = message;
                MoveBannerDown();
            });
        }

        private bool BannerCurrentlyShowing()
        {
            return IsActive;
        }

        private async void MoveBannerDown()
        {
            // A zero-length move places the grid its full height above its resting spot, which is
            // where the slide in starts.
            await bannerGrid.TranslateTo(0, -bannerGrid.Height, 0);

            // Already set when the request was taken; set again here as the banner slides in.
            IsActive = true;
            await bannerGrid.TranslateTo(0, 0, moveDurationMilliSeconds, Easing.SinInOut);

            // For an Alert, 4000 - 700 = 3300 ms of waiting follows the 700 ms slide in, so the
            // slide out begins 4000 ms after the slide in started. For a Success the wait is 3000
            // - 700 = 2300 ms.
            var time = TimeSpan.FromMilliseconds(totalAnimationDurationMilliSeconds - moveDurationMilliSeconds);

            Device.StartTimer(time, () =>
            {
                MoveBannerUp();
                // Returning false makes the timer fire only once.
                return false;
            });
        }
       

        private void MoveBannerUp()
        {
            // The slide out is dispatched to the main thread here because it is started from the
            // timer callback.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await bannerGrid.TranslateTo(0, -bannerGrid.Height, moveDurationMilliSeconds, Easing.SinInOut);

                var time = TimeSpan.FromMilliseconds(moveDurationMilliSeconds);

                // IsActive clears 700 ms after the slide out ends. For an Alert, the next message
                // is accepted about 700 + 3300 + 700 + 700 = 5400 ms after the slide in started.
                Device.StartTimer(time, () =>
                {
                    IsActive = false;
                    return false;
                });
            });
        }

        public enum BannerType { Alert, Hint, Success }
    }
}
