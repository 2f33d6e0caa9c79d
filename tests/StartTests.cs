using galsarex.android;
using galsarex.UI;
using galsarex.UI.Carousel;
using galsarex.UI.Login;
using Xunit;

namespace galsarex.Tests
{
    [Collection("app")]
    public class StartTests
    {
        // S1: the first start shows the intro carousel, a later one the login page, and one with a
        // token and a current profile stored the main page.
        [Fact]
        public void Start_ShowsCarouselThenLoginThenMainPage()
        {
            Host.Stop();
            Host.OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
            System.IO.File.Delete(System.IO.Path.Combine(System.Environment.GetEnvironmentVariable("GALSAREX_DATA_DIR"), "PropertyStore.forms"));
            Assert.IsType<CarouselIntroPage>(Host.Start());
            Host.OnMain(() => Phone.Instance.ApplicationStateManager.LogOut());
            Assert.IsType<LoginPage>(Host.Start());
            Assert.IsType<AppPage>(Host.StartLoggedIn());
        }
    }
}
