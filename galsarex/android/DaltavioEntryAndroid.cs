/*
 * Renders DaltavioEntry on Android with centered text, a 10-pixel left padding and a transparent
 * background in place of the native field background.
 */
using Android.Content;
using Xamarin.Forms.Platform.Android;
using galsarex;

[assembly:Xamarin.Forms.ExportRenderer(typeof(DaltavioEntry), typeof(galsarex.android.DaltavioEntryAndroid))]
namespace galsarex.android
{
    class DaltavioEntryAndroid : EntryRenderer
    {
        public DaltavioEntryAndroid(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                Control.TextAlignment = Android.Views.TextAlignment.Center;
                // SetPadding takes pixels in left, top, right, bottom order, so only the left side
                // keeps space.
                Control.SetPadding(10, 0, 0, 0);
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
            }
        }
    }
}
