/*
 * Android renderer for DaltavioFrame that swaps the frame background for a shadowed drawable
 * resource on every new element and sets the elevation on first attach.
 */
using System;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioFrame), typeof(galsarex.android.Main.CustomViews.DaltavioFrameAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioFrameAndroid : FrameRenderer
    {
        /// <summary>
        /// Shared by all instances; it counts background applications and is used only in the log.
        /// </summary>
        public static int Count = 0;

        public DaltavioFrameAndroid(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Frame> e)
        {
            base.OnElementChanged(e);

            // The background is applied whenever a new element arrives, including when the
            // renderer is reused for another element.
            if (e.NewElement != null)
            {
                Console.WriteLine($"DaltavioFrameAndroid - Drawing resource with count {Count}");
                Count++;
                ViewGroup.SetBackgroundResource(Resource.Drawable.background_frame_with_shadow);
            }

            // Elevation is set only on first attach, when there is no old element; a reused
            // renderer keeps the value it already has. View elevation is in pixels.
            if (e.NewElement != null && e.OldElement == null)
            {
                ViewGroup.Elevation = 7;
            }
        }
    }


}
