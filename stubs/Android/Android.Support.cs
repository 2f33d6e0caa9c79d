// Stand-in for the Android Support libraries' types the head calls (Xamarin.Android.Support.*).
// A permission the app asks for at run time is granted, if the manifest declares it, as if the user
// allowed it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using SkiaSharp;

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
        internal static readonly HashSet<string> Granted = new HashSet<string>();

        public static Permission CheckSelfPermission(Context context, string permission)
        {
            lock (Granted) return Granted.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }
}

namespace Android.Support.V4.App
{
    public static class ActivityCompat
    {
        /// <summary>
        /// Grants at once and calls no OnRequestPermissionsResult, where Android asks the user
        /// asynchronously and reports the outcome to the activity's callback.
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            XName name = XName.Get("name", "http://schemas.android.com/apk/res/android");
            foreach (string permission in permissions.Where(p => Application.Manifest.Elements("uses-permission").Any(e => (string)e.Attribute(name) == p)))
            {
                Console.WriteLine("ActivityCompat - The user allows " + permission);
                lock (Android.Support.V4.Content.ContextCompat.Granted) Android.Support.V4.Content.ContextCompat.Granted.Add(permission);
            }
        }
    }

    public class NotificationManagerCompat : Java.Lang.Object
    {
        readonly Context context;

        NotificationManagerCompat(Context context)
        {
            this.context = context;
        }

        public static NotificationManagerCompat From(Context context)
        {
            return new NotificationManagerCompat(context);
        }

        public void Notify(int id, Notification notification)
        {
            ((NotificationManager)context.GetSystemService(Context.NotificationService)).Notify(id, notification);
        }
    }
}

namespace Android.Support.V4.Content.Res
{
    public static class ResourcesCompat
    {
        // Every drawable here is an image file.
        public static Drawable GetDrawable(Resources res, int id, Resources.Theme theme)
        {
            return new BitmapDrawable(res, BitmapFactory.DecodeResource(res, id));
        }
    }
}

namespace Android.Support.V4.Graphics.Drawable
{
    public class RoundedBitmapDrawable : global::Android.Graphics.Drawables.Drawable
    {
        readonly Bitmap bitmap;

        internal RoundedBitmapDrawable(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public bool Circular { get; set; }
        public override int IntrinsicWidth => bitmap.Width;
        public override int IntrinsicHeight => bitmap.Height;

        // Circular: stretched to the largest square centred in the bounds and cut to its circle.
        public override void Draw(Canvas canvas)
        {
            SKRect bounds = Bounds;
            canvas.Native.Save();
            if (Circular)
            {
                float side = Math.Min(Bounds.Width, Bounds.Height);
                bounds = SKRect.Create(Bounds.MidX - side / 2, Bounds.MidY - side / 2, side, side);
                canvas.Native.ClipRoundRect(new SKRoundRect(bounds, side / 2), SKClipOperation.Intersect, true);
            }
            canvas.Native.DrawBitmap(bitmap.Pixels, bounds, new SKSamplingOptions(SKFilterMode.Linear), null);
            canvas.Native.Restore();
        }
    }

    public static class RoundedBitmapDrawableFactory
    {
        public static RoundedBitmapDrawable Create(Resources res, Bitmap src)
        {
            return new RoundedBitmapDrawable(src);
        }
    }
}
