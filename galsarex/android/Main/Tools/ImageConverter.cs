/*
 * Helpers that turn Android drawables and bitmaps into the shapes and formats the UI needs:
 * circular drawables, a plain bitmap from any drawable, a padded emoji bitmap, a color background
 * layer, and Xamarin.Forms ImageSource values built from PNG bytes. Several methods chain:
 * DrawableToBitmap feeds AddMarginToEmojiDrawable, and BitmapToImageSource goes through
 * BitmapToBytes and then BytesToImage.
 */
using System;
using System.IO;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Graphics.Drawable;
using Android.Support.V4.Content.Res;
using Android.Widget;
using Xamarin.Forms;
using galsarex.translation;
using Android.App;

namespace galsarex.android.Main.Tools {
    class ImageConverter {
        public static void ImageViewToRoundImageView(ImageView imageView, Android.Content.Context context) {
            if (imageView == null || imageView.Drawable == null) {
                Console.WriteLine("ImageConvert - ERROR in ImageViewToRoundImageView. ImageView or ImageView.Drawable is null");
                return;
            }
            // The cast throws InvalidCastException unless the drawable is a BitmapDrawable;
            // DrawableToRoundDrawable has the same requirement.
            Bitmap bitmap = ((BitmapDrawable)imageView.Drawable).Bitmap;

            RoundedBitmapDrawable drawable = RoundedBitmapDrawableFactory.Create (context.Resources, bitmap);
            drawable.Circular = true;
            imageView.SetImageDrawable (drawable);
        }

        public static Drawable DrawableToRoundDrawable(Drawable drawable, Android.Content.Context context) {
            Bitmap bitmap = ((BitmapDrawable)drawable).Bitmap;

            RoundedBitmapDrawable roundDrawable = RoundedBitmapDrawableFactory.Create(context.Resources, bitmap);
            roundDrawable.Circular = true;
            return roundDrawable;
        }

        public static Bitmap DrawableToBitmap(Drawable drawable) {
            Bitmap bitmap = null;
            
            // A BitmapDrawable that has a bitmap returns that bitmap itself, not a copy; other
            // drawables are drawn onto a new bitmap.
            if (drawable is BitmapDrawable) {
                BitmapDrawable bitmapDrawable = (BitmapDrawable)drawable;
                if (bitmapDrawable.Bitmap != null) {
                    return bitmapDrawable.Bitmap;
                }
            }

            // Drawables with no intrinsic size, such as a ColorDrawable that reports -1, are drawn
            // into a 1x1 bitmap instead.
            if (drawable.IntrinsicWidth <= 0 || drawable.IntrinsicHeight <= 0) {
                bitmap = Bitmap.CreateBitmap(1, 1, Bitmap.Config.Argb8888); // Single color bitmap will be created of 1x1 pixel
            }
            else {
                bitmap = Bitmap.CreateBitmap(drawable.IntrinsicWidth, drawable.IntrinsicHeight, Bitmap.Config.Argb8888);
            }
            
            Canvas canvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
            drawable.Draw(canvas);
          
            return bitmap;
        }

        public static BitmapDrawable AddMarginToEmojiDrawable (Drawable drawable) {
            Bitmap bitmap = DrawableToBitmap (drawable);
            int height = bitmap.Height;
            int width = bitmap.Width;
            Console.WriteLine ("ImageConverter - Height and with of bitmap is " + width + " and " + height);
            // The margin is half the width, is used on both axes and is split evenly between the
            // two sides: a 100x80 bitmap gives margin 50, a 150x130 result, and drawing at (25,
            // 25).
            int margin = width / 2;
            Bitmap paddedBitmap = Bitmap.CreateBitmap(width + margin, height + margin, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(paddedBitmap);

            canvas.DrawBitmap (bitmap, margin / 2, margin / 2, null);

            return new BitmapDrawable (global::Android.App.Application.Context.Resources, paddedBitmap);
        }

        public static LayerDrawable AddColor (Drawable drawable, Android.Graphics.Color color) {
            ColorDrawable back = new ColorDrawable (color);

            // Layers are drawn in array order, so the color fills the area beneath the drawable.
            return new LayerDrawable (new Drawable [] { back, drawable });
        }

        public static Drawable LayerDrawableToRoundDrawable(LayerDrawable layerDrawable, Android.Content.Context context) {
            int intrinsicWidth = layerDrawable.IntrinsicWidth;
            int intrinsicHeight = layerDrawable.IntrinsicHeight;

            // Uses the layer's intrinsic size directly, so both dimensions must be positive or
            // CreateBitmap throws.
            Bitmap bitmap = Bitmap.CreateBitmap (intrinsicWidth, intrinsicHeight, Bitmap.Config.Argb8888);

            layerDrawable.SetBounds (0, 0, intrinsicWidth, intrinsicHeight);
            layerDrawable.Draw (new Canvas(bitmap));
            RoundedBitmapDrawable roundDrawable = RoundedBitmapDrawableFactory.Create (context.Resources, bitmap);
            roundDrawable.Circular = true;
            return roundDrawable;
        }

        public static ImageSource BitmapToImageSource(Bitmap bitmap) {
            return BytesToImage(BitmapToBytes(bitmap));
        }

        public static byte[] BitmapToBytes (Bitmap bitmap) {
            MemoryStream memoryStream = new MemoryStream ();
            // PNG is lossless, so Compress ignores the quality argument of 0.
            bitmap.Compress (Bitmap.CompressFormat.Png, 0, memoryStream);

            return memoryStream.ToArray ();
        }

        public static ImageSource BytesToImage(byte[] imageData) {
            // The factory makes a new MemoryStream over the same array each time it is called, so
            // the ImageSource can be loaded again after a stream is consumed.
            return ImageSource.FromStream (() => {
                return new MemoryStream (imageData);
            });
        }

        public static Drawable GetDrawable (Android.Content.Res.Resources res, int id) {
            // A null theme resolves the drawable without theme attributes.
            return ResourcesCompat.GetDrawable (res, id, null);
        }
    }
}
