/*
 * Draws an activity's icon inside a grid, downloading the image first when it is not stored
 * locally. SoftUpdate is the entry point: it skips work when the icon id and color already match,
 * asks for a download when RequestDownload is set, and otherwise falls back to the default icon.
 * Update gets the image source from IconManager and posts the redraw to the main thread, polling
 * by timer until the grid has a usable width. RefreshIcon and RefreshToDefaulIcon rebuild the
 * children and record the shown icon id and color, which ShowingCorrectIcon compares against.
 */
using System;
using common.Core;
using galsarex.Core;
using galsarex.UI.Menu;
using galsarex.Tools;
using System.Net.Http;
using System.Threading.Tasks;
using common.Tools;
using Xamarin.Forms;
namespace galsarex {
    public class CustomIconGrid : Grid {

        /// <summary>
        /// Id and color of what is drawn now; set by RefreshIcon and reset by RefreshToDefaulIcon,
        /// they let SoftUpdate skip a redraw that would change nothing.
        /// </summary>
        private string                  currentIconId           = "";
        private string                  currentHexColor         = "";
        /// <summary>
        /// When false, a missing local image leads straight to the default icon and no download is
        /// started.
        /// </summary>
        public bool                     RequestDownload;
        /// <summary>
        /// Id of the last download started; a repeated SoftUpdate for the same id does not start a
        /// second download.
        /// </summary>
        private string                  iconIdDownloadRequested = "";

        public CustomIconGrid() {
            HorizontalOptions    = LayoutOptions.Fill;
            VerticalOptions      = LayoutOptions.Fill;
            ColumnSpacing        = 0;
            RowSpacing           = 0;
        }

        /// <summary>
        /// Called with an activity that may be null; a null activity draws the default icon on the
        /// main thread.
        /// </summary>
        internal void SoftUpdate(DaltavioActivity activity) {
            if(activity == null) {
                System.Console.WriteLine("CustomIconGrid - >> WARNING << - Ensure Update called with activity = null. Showing default icon");
                Device.BeginInvokeOnMainThread(() => {
                    ShowDefaultIcon();
                });
                return;
            }
            // Both the icon id and the bar color must match, so a color change alone still leads
            // to a redraw.
            if(ShowingCorrectIcon(activity)) return;
            if(!Phone.Instance.Repository.HasImage(activity.IconId)) {
                if(RequestDownload) {
                    if(iconIdDownloadRequested != activity.IconId) {
                        iconIdDownloadRequested = activity.IconId;
                        // The download runs off the calling thread; when it succeeds, Update
                        // reaches the UI by posting to the main thread.
                        Task.Run(() => {
                            AttemptDownload(activity);
                        });
                    }
                } else {
                    // Without a local image the default icon is drawn, so a reused row shows no
                    // other activity's icon.
                    ShowDefaultIcon();
                }
                return;
            }
            // The image is already stored, so it is drawn without downloading.
            Update(activity);
        }

        internal bool ShowingCorrectIcon(DaltavioActivity activity) {
            return activity.IconId == currentIconId && activity.ProgressBarColorHex == currentHexColor;
        }

        /// <summary>
        /// The checks are repeated here because the icon may have been drawn or stored after
        /// SoftUpdate queued this task.
        /// </summary>
        private async void AttemptDownload(DaltavioActivity activity) {
            if(ShowingCorrectIcon(activity)) return;
            if(Phone.Instance.Repository.HasImage(activity.IconId)) return;
            bool result = await Phone.Instance.WebApiManager.GetImage(activity.Icon.Url, activity.IconId, 15);
            if(result) {
                System.Console.WriteLine("CustomIconGrid - Successfully downloaded icon id " + activity.IconId + " for activity with title " + activity.Title);
                // Update is safe to call from this background task because it hands the drawing to
                // the main thread.
                Update(activity);
            } else {
                System.Console.WriteLine("CustomIconGrid - >> WARNING << - Failed to download icon id " + activity.IconId + " for activity with title " + activity.Title);
                // A later SoftUpdate for this icon tries again.
                iconIdDownloadRequested = null;
            }
        }

        private void Update(DaltavioActivity activity) {
            // IconManager looks the image up through the Icon object, so its id is copied from the
            // activity first.
            activity.Icon.IconId                = activity.IconId;
            System.Tuple<Xamarin.Forms.ImageSource, string> sourceAndId = IconManager.Instance.GetImageAndId(activity.Icon, false);
            // A returned id that differs from the requested one means the image could not be
            // loaded, and the current children are left in place.
            if(sourceAndId.Item2 != activity.IconId) {
                System.Console.WriteLine("CustomIconGrid - >> ERROR << - Refresh icon called, but icon manager failed to load image source");
                return;
            }
            ImageSource             iconSource          = sourceAndId.Item1;
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => { 
                RequestIconRefresh(activity, iconSource);
            });
        }

        private void RequestIconRefresh(DaltavioActivity activity, ImageSource source) {
            // A positive width means the grid has been laid out and can be drawn at once;
            // otherwise a 50 ms timer retries, and it stops as soon as RefreshIconIfReady returns
            // false.
            if(0 < Width)
                RefreshIcon(activity, source);
            else {
                Device.StartTimer(TimeSpan.FromMilliseconds(50), () => {
                    return RefreshIconIfReady(activity, source);
                });
            }
        }

        /// <summary>
        /// Returning true keeps the timer running while Width is still negative.
        /// </summary>
        private bool RefreshIconIfReady(DaltavioActivity activity, ImageSource source) {
            if(Width < 0) // Not yet ready for rendering. Widht = -1 first tick. At least that is the case during this pass
                return true;
            RefreshIcon(activity, source);
            return false;
        }

        /// <summary>
        /// Rebuilds the grid from scratch; children added later are drawn on top of earlier ones,
        /// so the colored circle sits behind the image.
        /// </summary>
        internal void RefreshIcon(DaltavioActivity activity, ImageSource source) {
            Children.Clear();

            DaltavioImage                          iconImage           = new DaltavioImage() {
                Circular                            = !activity.HasIconEmoji(),
                HorizontalOptions                   = LayoutOptions.Fill,
                VerticalOptions                     = LayoutOptions.Fill,
                Source                              = source,
                InputTransparent                    = true
            };

            if(activity.HasIconEmoji()) {
                // With a width of 60 the margin is 10 on every side, which leaves the emoji 40 by
                // 40 inside the circle.
                double                              emojiMargin         = Width / 6;
                iconImage.Margin                    = new Thickness(emojiMargin);
            }

            // Only emoji icons without transparency get a circle behind them; for a width of 60
            // the corner radius is 30, so a square grid shows a full circle.
            if(activity.HasIconEmoji() && !activity.HasTransparentIcon()) {
                BoxView                             background          = new BoxView() {
                    Margin                              = 1,
                    HorizontalOptions                   = LayoutOptions.Center,
                    VerticalOptions                     = LayoutOptions.Center,
                    WidthRequest                        = Width,
                    HeightRequest                       = Height,
                    CornerRadius                        = Width / 2,
                    Color                               = Color.FromHex(activity.ProgressBarColorHex)
                };
                Children.Add(background);
            }

            // The shown state is recorded before the image is added, so a later ShowingCorrectIcon
            // call matches this activity.
            currentIconId       = activity.IconId;
            currentHexColor     = activity.ProgressBarColorHex;

            Children.Add(iconImage);
        }

        /// <summary>
        /// Tries at once; if the grid has no width yet, a 50 ms timer repeats the attempt until
        /// RefreshToDefaulIcon returns false.
        /// </summary>
        public void ShowDefaultIcon() {
            // Hack to get width
            if(RefreshToDefaulIcon()) {
                Device.StartTimer(TimeSpan.FromMilliseconds(50), RefreshToDefaulIcon);
            }
        }

        private bool RefreshToDefaulIcon() {
            if(Width < 0) // Not yet ready for rendering. Widht = -1 first tick. At least that is the case during this pass
                return true;
            Children.Clear();
            BoxView                             background          = new BoxView() {
                Margin                              = 1,
                HorizontalOptions                   = LayoutOptions.Center,
                VerticalOptions                     = LayoutOptions.Center,
                WidthRequest                        = Width,
                HeightRequest                       = Height,
                CornerRadius                        = Width / 2,
                Color                               = Color.FromHex("#424242")
            };
            Children.Add(background);
            // Clearing the recorded id and color means the icon drawn before is no longer treated
            // as shown.
            currentIconId       = "";
            currentHexColor     = "";
            return false;
        }

        /// <summary>
        /// Keeps the last DaltavioImage child and rebuilds the grid with a new circle beneath it;
        /// the recorded icon id and color are not changed.
        /// </summary>
        public void SetBackgroundColor(string hexColor) {
            DaltavioImage iconImage = null;
            foreach(View child in Children) {
                if(child is DaltavioImage) {
                    iconImage = (DaltavioImage)child;
                }
            }
            Children.Clear();

            BoxView background = new BoxView() {
                Margin = 1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = Width,
                HeightRequest = Height,
                CornerRadius = Width / 2,
                Color = Color.FromHex(hexColor)
            };
            Children.Add(background);
            if(iconImage != null) {
                Children.Add(iconImage);
            }
        }

        public void ClearBackground() {
            foreach(View child in Children) {
                if(child is BoxView) {
                    Children.Remove(child);
                    // Leaving the loop right after the removal stops it from enumerating the
                    // changed collection; only the first BoxView is removed.
                    break;
                }
            }
        }
    }
}
