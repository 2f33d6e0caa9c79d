// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables types the head calls.
// Android draws bitmaps with Skia, so these hand on to SkiaSharp: bitmaps hold their pixels, and
// decoding, scaling, drawing on a canvas and compressing to PNG or JPEG are SkiaSharp's.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Content.Res;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        Color(int argb)
        {
            this.argb = argb;
        }

        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Transparent => new Color(0);
        public static Color White => new Color(-1);

        // "#RRGGBB" or "#AARRGGBB"; anything else throws, as on Android.
        public static Color ParseColor(string colorString)
        {
            if (!colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color " + colorString);
            }
            int value = int.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color(colorString.Length == 7 ? unchecked((int)0xFF000000) | value : value);
        }

        public static explicit operator int(Color color) => color.argb;

        internal SKColor ToSkia() => new SKColor((uint)argb);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Pixels;

        internal Bitmap(SKBitmap pixels)
        {
            Pixels = pixels;
        }

        public int Width => Pixels.Width;
        public int Height => Pixels.Height;

        // Transparent, as on Android.
        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            SKBitmap pixels = new SKBitmap(width, height);
            pixels.Erase(SKColors.Transparent);
            return new Bitmap(pixels);
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return new Bitmap(src.Pixels.Resize(new SKSizeI(dstWidth, dstHeight), new SKSamplingOptions(filter ? SKFilterMode.Linear : SKFilterMode.Nearest)));
        }

        // PNG ignores the quality; JPEG takes it from 0 to 100.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            return Pixels.Encode(stream, format.Format, quality);
        }

        public class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);

            internal readonly SKEncodedImageFormat Format;

            CompressFormat(SKEncodedImageFormat format)
            {
                Format = format;
            }
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            return Decode(new MemoryStream(data, offset, length));
        }

        public static Bitmap DecodeResource(Resources res, int id)
        {
            return Decode(File.OpenRead(res.GetFile(id)));
        }

        // Null for data that is no image, as on Android.
        static Bitmap Decode(Stream stream)
        {
            using (stream)
            using (SKCodec codec = SKCodec.Create(stream))
            {
                return codec == null ? null : new Bitmap(SKBitmap.Decode(codec));
            }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        internal readonly SKCanvas Native;

        public Canvas(Bitmap bitmap)
        {
            Native = new SKCanvas(bitmap.Pixels);
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }
        public int Height { get; }

        public int Save() => Native.Save();
        public void Restore() => Native.Restore();
        public void Scale(float sx, float sy) => Native.Scale(sx, sy);
        public void Translate(float dx, float dy) => Native.Translate(dx, dy);

        public bool ClipPath(Path path)
        {
            Native.ClipPath(path.Native.Snapshot(), SKClipOperation.Intersect, true);
            return !Native.IsClipEmpty;
        }

        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            Native.DrawBitmap(bitmap.Pixels, left, top, new SKSamplingOptions(), paint?.ToSkia());
        }

        public void DrawPath(Path path, Paint paint)
        {
            Native.DrawPath(path.Native.Snapshot(), paint.ToSkia());
        }
    }

    public class Paint : Java.Lang.Object
    {
        SKPaintStyle style = SKPaintStyle.Fill;

        public bool AntiAlias { get; set; }
        public Color Color { get; set; } = Color.ParseColor("#000000");
        public float StrokeWidth { get; set; }

        public void SetStyle(Style style)
        {
            this.style = style.Native;
        }

        internal SKPaint ToSkia() => new SKPaint { IsAntialias = AntiAlias, Color = Color.ToSkia(), StrokeWidth = StrokeWidth, Style = style };

        public class Style : Java.Lang.Object
        {
            public static readonly Style Stroke = new Style(SKPaintStyle.Stroke);

            internal readonly SKPaintStyle Native;

            Style(SKPaintStyle native)
            {
                Native = native;
            }
        }
    }

    public class Path : Java.Lang.Object
    {
        internal readonly SKPathBuilder Native = new SKPathBuilder();

        public void AddCircle(float x, float y, float radius, Direction dir)
        {
            Native.AddCircle(x, y, radius, dir.Native);
        }

        public class Direction : Java.Lang.Object
        {
            public static readonly Direction Ccw = new Direction(SKPathDirection.CounterClockwise);

            internal readonly SKPathDirection Native;

            Direction(SKPathDirection native)
            {
                Native = native;
            }
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        internal SKRect Bounds;

        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds = new SKRect(left, top, right, bottom);
        }

        /// <summary>
        /// Android declares Draw abstract, but here it has an empty body, so a drawable that does
        /// not override it draws nothing.
        /// </summary>
        public virtual void Draw(Canvas canvas) { }
    }

    // Drawn stretched to its bounds.
    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources are ignored, so the intrinsic size is the bitmap's pixel size, with none
        /// of the screen density scaling that Android's BitmapDrawable applies.
        /// </summary>
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap.Width;
        public override int IntrinsicHeight => Bitmap.Height;

        public override void Draw(Canvas canvas)
        {
            canvas.Native.DrawBitmap(Bitmap.Pixels, Bounds, new SKSamplingOptions(SKFilterMode.Linear), null);
        }
    }

    public class ColorDrawable : Drawable
    {
        readonly Color color;

        public ColorDrawable(Color color)
        {
            this.color = color;
        }

        public override void Draw(Canvas canvas)
        {
            canvas.Native.DrawRect(Bounds, new SKPaint { Color = color.ToSkia() });
        }
    }

    // Its layers are drawn in order, each over its whole bounds.
    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        /// <summary>
        /// With no layers, Max throws here, where Android's LayerDrawable returns -1.
        /// </summary>
        public override int IntrinsicWidth => layers.Max(l => l.IntrinsicWidth);
        public override int IntrinsicHeight => layers.Max(l => l.IntrinsicHeight);

        public override void Draw(Canvas canvas)
        {
            foreach (Drawable layer in layers)
            {
                layer.Bounds = Bounds;
                layer.Draw(canvas);
            }
        }
    }
}
