using Xamarin.Forms;

namespace galsarex.UI.Banner
{
    /// <summary>
    /// Top layer of AppPage: a grid at the top of the screen holding the banner label.
    /// BannerViewManager colours the grid, sets the text and slides the grid in and out. The grid
    /// stays transparent and empty until the first message, and the view lets taps through to the
    /// layers below.
    /// </summary>
    public class BannerView : ContentView
    {
        private readonly Grid bannerGrid;
        private readonly Label labelBanner;

        public BannerView()
        {
            InputTransparent = true;
            VerticalOptions = LayoutOptions.Start;

            labelBanner = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20, 10),
            };
            bannerGrid = new Grid { HeightRequest = 80 };
            bannerGrid.Children.Add(labelBanner);
            Content = bannerGrid;
        }

        public Grid GetBannerGrid()
        {
            return bannerGrid;
        }

        public Label GetLabelBanner()
        {
            return labelBanner;
        }
    }
}
