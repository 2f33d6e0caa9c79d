/*
 * Renders DaltavioProgressBar on Android as a thinner bar drawn with the
 * rounded_green_corners_background drawable. The constructor keeps the context because the
 * drawable lookup in OnElementChanged needs its resources.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using galsarex;

[assembly: Xamarin.Forms.ExportRenderer(typeof(DaltavioProgressBar), typeof(galsarex.android.DaltavioProgressBarAndroid))]
namespace galsarex.android
{
    class DaltavioProgressBarAndroid : Xamarin.Forms.Platform.Android.ProgressBarRenderer
    {
        private Context context;
        public DaltavioProgressBarAndroid(Context context) : base(context)
        {
            this.context = context;
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged(e);

            if(Control != null)
            {
                // Shrinks the bar to 40% of its height; this runs before the context check, so it
                // holds even when the drawable cannot be set.
                this.Control.ScaleY = 0.4f;

                Android.Widget.ProgressBar progressBar = this.Control;

                if(context == null)
                {
                    Console.WriteLine("DaltavioProgressBarAndroid - ERROR - Context is null");
                    return;
                }

                // Passing null as the theme loads the drawable without theme attributes.
                Drawable drawable = Android.Support.V4.Content.Res.ResourcesCompat.GetDrawable(context.Resources, Resource.Drawable.rounded_green_corners_background, null);
                progressBar.ProgressDrawable = drawable;
            }
        }
    }
}
