/*
 * Android renderer for DaltavioEditor that clears the native edit box's background and pads its
 * text 10 pixels from the left.
 */
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioEditor), typeof(galsarex.android.Main.CustomViews.DaltavioEditorAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioEditorAndroid : Xamarin.Forms.Platform.Android.EditorRenderer
    {
        public DaltavioEditorAndroid(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Editor> e)
        {
            base.OnElementChanged(e);

            // Control, the native EditText, can be null, so it is checked before use. SetPadding
            // takes raw pixels and sets the top, right and bottom padding to 0.
            if (Control != null) {
                Control.SetPadding(10, 0, 0, 0);
                Control.SetBackgroundColor(Color.Transparent);
                
            }
        }
    }
}
