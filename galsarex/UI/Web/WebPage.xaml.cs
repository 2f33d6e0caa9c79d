/*
 * Keeps one shared web page whose WebView source is reassigned by four static accessors: portal,
 * signup, terms and privacy. Each accessor creates the instance lazily and reuses it. Calling any
 * accessor therefore changes what every earlier reference to the page displays. The signup, terms
 * and privacy URLs put the translated language code in the path, with "en-gb" mapped to "en".
 */
using System;
using System.Linq;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Web
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class WebPage : ContentPage
    {
        private static WebPage instance;

        /// <summary>
        /// The private constructor starts on the portal URL, and each accessor overwrites it.
        /// </summary>
        private WebPage()
        {
            InitializeComponent();

            WebViewObject.Source = "https://portal.planner.example/calendar";
        }

        public static WebPage InstancePortal()
        {
            if (instance == null)
            {
                instance = new WebPage();
            }

            // The loaded token does not appear in the URL that is set below.
            string accessToken = Phone.Instance.Repository.LoadAccessToken();
            string url = "https://portal.planner.example/calendar";

            instance.WebViewObject.Source = url;

            return instance;
        }

        public static WebPage InstanceSignUp ()
        {
            if (instance == null)
            {
                instance = new WebPage();
            }

            string languageCode = AppResource.General_Language_Code;

            // "en-gb" becomes the "en" path segment, giving a URL ending in "/en/signup". Any
            // other code is inserted unchanged.
            if (languageCode.Equals("en-gb"))
            {
                languageCode = "en";
            }

            string url = "https://www.planner.example/" + languageCode + "/signup";

            instance.WebViewObject.Source = url;

            return instance;
        }

        public static WebPage InstanceTerms ()
        {
            if (instance == null)
            {
                instance = new WebPage();
            }

            string languageCode = AppResource.General_Language_Code;

            if (languageCode.Equals("en-gb"))
            {
                languageCode = "en";
            }

            string url = "https://www.planner.example/" + languageCode + "/terms-of-use";

            instance.WebViewObject.Source = url;

            return instance;
        }

        /// <summary>
        /// Uses the same language-code handling as InstanceTerms, but ends the path with the
        /// privacy-policy segment.
        /// </summary>
        public static WebPage InstancePrivacy ()
        {
            if (instance == null)
            {
                instance = new WebPage();
            }

            string languageCode = AppResource.General_Language_Code;

            if (languageCode.Equals("en-gb"))
            {
                languageCode = "en";
            }

            string url = "https://www.planner.example/" + languageCode + "/privacy-policy";

            instance.WebViewObject.Source = url;

            return instance;
        }
    }
}
