// Stand-in for Mono.Android's Android.Graphics and Android.Graphics.Drawables types the head calls.
// Bitmaps have a size but no pixels: decoding reads the size from a PNG or JPEG header, drawing does
// nothing, and Compress writes a blank PNG of the bitmap's size.
using System;
using System.Buffers.Binary;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.Content.Res;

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
    }

    public class Bitmap : Java.Lang.Object
    {
        public int Width { get; private set; }
        public int Height { get; private set; }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            return new Bitmap { Width = width, Height = height };
        }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            return CreateBitmap(dstWidth, dstHeight, Config.Argb8888);
        }

        // Writes a transparent PNG of the bitmap's size, whatever the format asked for.
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, Width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), Height);
            header[8] = 8; // 8 bits per channel
            header[9] = 6; // RGBA
            WriteChunk(stream, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal))
            {
                zlib.Write(new byte[(1 + 4 * Width) * Height]); // each row: filter byte + RGBA zeros
            }
            WriteChunk(stream, "IDAT", pixels.ToArray());
            WriteChunk(stream, "IEND", new byte[0]);
            return true;
        }

        static void WriteChunk(Stream stream, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            BinaryPrimitives.WriteInt32BigEndian(chunk, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type).CopyTo(chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk.Skip(4).Take(data.Length + 4))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(chunk.AsSpan(data.Length + 8), ~crc);
            stream.Write(chunk);
        }

        public class Config : Java.Lang.Object
        {
            public static readonly Config Argb8888 = new Config();
        }

        public class CompressFormat : Java.Lang.Object
        {
            public static readonly CompressFormat Jpeg = new CompressFormat();
            public static readonly CompressFormat Png = new CompressFormat();
        }
    }

    public static class BitmapFactory
    {
        // The size from a PNG's IHDR or a JPEG's SOF header; null for anything else, as on Android.
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            ReadOnlySpan<byte> bytes = data.AsSpan(offset, length);
            if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
            {
                return Bitmap.CreateBitmap(BinaryPrimitives.ReadInt32BigEndian(bytes.Slice(16)), BinaryPrimitives.ReadInt32BigEndian(bytes.Slice(20)), Bitmap.Config.Argb8888);
            }
            for (int i = 2; bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8 && i + 9 < bytes.Length; i += 2 + BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(i + 2)))
            {
                if (bytes[i + 1] >= 0xC0 && bytes[i + 1] <= 0xC3)
                {
                    return Bitmap.CreateBitmap(BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(bytes.Slice(i + 5)), Bitmap.Config.Argb8888);
                }
            }
            return null;
        }

        public static Bitmap DecodeResource(Resources res, int id)
        {
            byte[] data = File.ReadAllBytes(res.GetFile(id));
            return DecodeByteArray(data, 0, data.Length);
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        public int Width { get; }
        public int Height { get; }

        public int Save() => 1;
        public void Restore() { }
        public void Scale(float sx, float sy) { }
        public void Translate(float dx, float dy) { }
        public bool ClipPath(Path path) => true;
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
        public void DrawPath(Path path, Paint paint) { }
    }

    public class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float StrokeWidth { get; set; }

        public void SetStyle(Style style) { }

        public class Style : Java.Lang.Object
        {
            public static readonly Style Stroke = new Style();
        }
    }

    public class Path : Java.Lang.Object
    {
        public void AddCircle(float x, float y, float radius, Direction dir) { }

        public class Direction : Java.Lang.Object
        {
            public static readonly Direction Ccw = new Direction();
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;

        public void SetBounds(int left, int top, int right, int bottom) { }
        public virtual void Draw(Canvas canvas) { }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
        public override int IntrinsicWidth => Bitmap.Width;
        public override int IntrinsicHeight => Bitmap.Height;
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] layers;

        public LayerDrawable(Drawable[] layers)
        {
            this.layers = layers;
        }

        public override int IntrinsicWidth => layers.Max(l => l.IntrinsicWidth);
        public override int IntrinsicHeight => layers.Max(l => l.IntrinsicHeight);
    }
}
