/*
 * Android renderer that gives DaltavioFrameView a background drawable resource, loaded through
 * ImageConverter, each time a new element is attached.
 */
using Android.Content;
using galsarex.android.Main.Tools;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioFrameView), typeof(galsarex.android.Main.CustomViews.DaltavioFrameViewAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioFrameViewAndroid : ViewRenderer
    {
        public DaltavioFrameViewAndroid(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.View> e)
        {
            base.OnElementChanged(e);
            // When the element detaches, NewElement is null and the current background stays.
            if (e.NewElement != null)
            {
                // Resources here are the renderer view's own resources.
                var background = ImageConverter.GetDrawable(Resources, Resource.Drawable.background_square_blue);
                ViewGroup.SetBackground(background);
            }
        }
    }
}
