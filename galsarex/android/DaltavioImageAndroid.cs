/*
 * Draws DaltavioImage elements on Android in one of three ways: scaled to match the page's
 * proportions, clipped to a circle with a thin outline, or unchanged. OnElementChanged keeps a
 * reference to the element so DrawChild can read its Resize, Circular, Borderless and
 * BorderColorHex settings on each draw. Resize is checked first and wins over Circular.
 */
using System;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Graphics;
using Android.Runtime;

using Path = Android.Graphics.Path;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioImage), typeof(galsarex.android.DaltavioImageAndroid))]
namespace galsarex.android
{
    class DaltavioImageAndroid : Xamarin.Forms.Platform.Android.ImageRenderer
    {
        private DaltavioImage daltavioImage;

        public DaltavioImageAndroid(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.Image> e)
        {
            base.OnElementChanged(e);

            // Null when the element is a plain Image, which makes DrawChild fall back to default
            // drawing.
            daltavioImage = e.NewElement as DaltavioImage;
        }

        protected override bool DrawChild(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            if(daltavioImage == null)
            {
                return base.DrawChild(canvas, child, drawingTime);
            }

            if(daltavioImage.Resize)
            {
                // Divides the view's aspect ratio by the main page's; the units cancel, so pixel
                // sizes can be mixed with page units. For a 1080×1080 view on a 360×640 page: 1.0
                // / 0.5625 ≈ 1.78.
                float scaleBy = (float)Width / (float)Height / (float)Xamarin.Forms.Application.Current.MainPage.Width * (float)Xamarin.Forms.Application.Current.MainPage.Height;

                // Within half a percent of the page shape the image is drawn unscaled.
                if(scaleBy > 0.995f && scaleBy < 1.005f)
                {
                    return base.DrawChild(canvas, child, drawingTime);
                }

                // A ratio below one is inverted so the factor is always an enlargement; 0.5
                // becomes 2.0.
                if (scaleBy < 1.0f)
                {
                    scaleBy = 1.0f / scaleBy;
                    Console.WriteLine("DaltavioImageAndroid - Image is too thin");
                }
                else
                {
                    Console.WriteLine("DaltavioImageAndroid - Image is too wide");
                }

                Console.WriteLine("DaltavioImageAndroid - Scaleby is " + scaleBy);

                canvas.Save();
                canvas.Translate(0f, 0f);
                // Scales evenly about the top-left corner, so the enlarged image grows toward the
                // right and bottom edges.
                canvas.Scale(scaleBy, scaleBy);
                bool drawn = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();
                return drawn;
            }


            if (!daltavioImage.Circular)
            {
                return base.DrawChild(canvas, child, drawingTime);
            }

            try
            {
                // The radius is inset by half the nominal stroke width: a 200×150 view gives 150 /
                // 2 − 10 / 2 = 70, centered at (100, 75).
                int radius = Math.Min(Width, Height) / 2;
                int strokeWidth = 10;
                radius -= strokeWidth / 2;

                Path path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                canvas.Save();
                // The clip is applied between Save and Restore, so the outline drawn next is not
                // limited by it.
                canvas.ClipPath(path);
                bool result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                Paint paint = new Paint();
                paint.AntiAlias = true;
                // The outline is 1 pixel wide; strokeWidth above only sets the inset.
                paint.StrokeWidth = 1;
                paint.SetStyle(Paint.Style.Stroke);

                if (daltavioImage.Borderless)
                {
                    paint.Color = Android.Graphics.Color.Transparent;
                }
                else if (daltavioImage.BorderColorHex == null)
                {
                    paint.Color = Android.Graphics.Color.White;
                }
                else
                {
                    // ParseColor throws on text it cannot read, which lands in the catch below,
                    // whose base.DrawChild draws the child again without the circle clip.
                    paint.Color = Android.Graphics.Color.ParseColor(daltavioImage.BorderColorHex);
                }

                canvas.DrawPath(path, paint);

                paint.Dispose();
                path.Dispose();

                // Returns true whatever the clipped draw reported.
                return true;
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Unable to create circle image: " + e);
                return base.DrawChild(canvas, child, drawingTime);
            }
        }

        private bool MakeImageCircular(Canvas canvas, Android.Views.View child, long drawingTime)
        {
            try
            {
                int radius = Math.Min(Width, Height) / 2;
                int strokeWidth = 10;
                radius -= strokeWidth / 2;

                Path path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                canvas.Save();
                canvas.ClipPath(path);
                bool result = base.DrawChild(canvas, child, drawingTime);
                canvas.Restore();

                path = new Path();
                path.AddCircle(Width / 2, Height / 2, radius, Path.Direction.Ccw);
                Paint paint = new Paint();
                paint.AntiAlias = true;
                paint.StrokeWidth = 5;
                paint.SetStyle(Paint.Style.Stroke);
                paint.Color = Android.Graphics.Color.White;
                canvas.DrawPath(path, paint);

                paint.Dispose();
                path.Dispose();

                return base.DrawChild(canvas, child, drawingTime);
            }
            catch (Exception e)
            {
                System.Console.WriteLine("Unable to create circle image: " + e);
                return base.DrawChild(canvas, child, drawingTime);
            }
        }
    }
}
