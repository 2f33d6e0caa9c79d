namespace galsarex.UI.Onboarding
{
    /// <summary>
    /// An onboarding page has the same shape as an intro carousel page.
    /// </summary>
    public class OnboardingView : Carousel.CarouselItemView
    {
        public OnboardingView(string image, string header, string text) : base(image, header, text)
        {
        }
    }
}
