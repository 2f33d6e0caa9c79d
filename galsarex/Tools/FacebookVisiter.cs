using System;
using System.Threading.Tasks;
using galsarex.translation;
using Xamarin.Forms;

namespace galsarex.Tools
{
    public class FacebookVisiter
    {
        public interface FacebookDetecter
        {
            bool FacebookIsInstalled();
        }

        public static FacebookDetecter CurrentFacebookDetecter = null;

        // Public interface
        public static async Task VisitFacebookPage()
        {
            // The two checks are separate ifs, so a device that reports neither platform does
            // nothing.
            if (Phone.Instance.IsIPhone())
            {
                await VisitFacebookIOS();
            }
            if (Phone.Instance.IsAndroid())
            {
                VisitFacebookAndroid();
            }
        }

        private static async Task VisitFacebookIOS()
        {
            // The URI opens only when the parental gate returns true; the hint banner below is
            // shown either way.
            var parentalConfirmation = await ParentalGate.LaunchParentalGate(Xamarin.Forms.Application.Current.MainPage);
            if (parentalConfirmation)
            {
                var facebookString = "fb://profile/000000000000000";
                Xamarin.Forms.Device.OpenUri(new Uri(facebookString));
            }
            UI.Banner.BannerViewManager.ShowMessage(AppResource.Phone_Alert_FacebookMustBeInstalled, UI.Banner.BannerViewManager.BannerType.Hint);
        }

        private static void VisitFacebookAndroid()
        {
            // A failed open is caught here and turned into the banner, so the exception does not
            // reach the caller.
            try
            {
                var fbAddress = "fb://page/000000000000000";
                Xamarin.Forms.Device.OpenUri(new Uri(fbAddress));
            }
            catch(Exception e)
            {
                Console.WriteLine("VisitFacebookAndroid - >> ERROR << - Failed with exception " + e);
                UI.Banner.BannerViewManager.ShowMessage(AppResource.Phone_Alert_FacebookMustBeInstalled, UI.Banner.BannerViewManager.BannerType.Hint);
            }
        }
    }
}
