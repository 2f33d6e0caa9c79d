/*
 * Android renderer for DaltavioNavigationPage that skips the base detach handling once the
 * renderer no longer has an element.
 */
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;

// https://forums.xamarin.com/discussion/27629/how-to-get-rid-of-navigationpagerenderer-shadow/p2

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.UI.CustomViews.DaltavioNavigationPage), typeof(galsarex.android.Main.CustomViews.DaltavioNavigationPageAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioNavigationPageAndroid : NavigationPageRenderer
    {
        public DaltavioNavigationPageAndroid(Context context) : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>
        /// The base teardown runs only while Element is set; otherwise detaching from the window
        /// does nothing here.
        /// </summary>
        protected override void OnDetachedFromWindow()
        {
            if (Element == null) { return; } // Avoid: System.NullReferenceException: Object reference not set to an instance of an object.
            base.OnDetachedFromWindow();
        }
    }

}
