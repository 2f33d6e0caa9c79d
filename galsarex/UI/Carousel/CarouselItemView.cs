using Xamarin.Forms;

namespace galsarex.UI.Carousel
{
    /// <summary>
    /// One page of an intro carousel: an image with a header and a text below it. The onboarding
    /// carousel uses the same page (OnboardingView).
    /// </summary>
    public class CarouselItemView : ContentView
    {
        public CarouselItemView(string image, string header, string text)
        {
            Content = new StackLayout
            {
                Padding = new Thickness(20),
                Children =
                {
                    new Image { Source = image, Aspect = Aspect.AspectFit, HeightRequest = 300 },
                    new Label { Text = header, FontSize = 22, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center },
                    new Label { Text = text, FontSize = 16, HorizontalTextAlignment = TextAlignment.Center },
                },
            };
        }
    }
}
