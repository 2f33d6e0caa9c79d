/*
 * Compresses and resizes images by decoding the bytes into an Android Bitmap, re-encoding it into
 * a memory stream and copying that stream back into a byte array.
 */
using System;
using System.IO;
using Android.Graphics;
using static galsarex.Tools.ImageHandler;
using Android.Content;

namespace galsarex.android.Main.Tools
{
    public class ImageHandlerAndroid : IImageHandler
    {
        public byte[] CompressImage(byte[] imageAsBytes, double quality)
        {
            Stream stream = new MemoryStream();
            Bitmap myBitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
            // quality is scaled from 0..1 to Compress's 0–100 and rounded down, so 0.756 becomes
            // 75.
            int compressionInt = (int) Math.Floor(quality * 100);
            myBitmap.Compress(Bitmap.CompressFormat.Jpeg, compressionInt, stream);
            byte[] returnArray = StreamToByteArray(stream);
            Console.WriteLine($"ImageHandlerAndroid - Successfully compressed image. Went form {imageAsBytes.Length} bytes to {returnArray.Length} bytes");
            return StreamToByteArray(stream);
        }

        public byte[] ResizeImage(byte[] imageAsBytes, int width, int height)
        {
            Bitmap myBitmap = BitmapFactory.DecodeByteArray(imageAsBytes, 0, imageAsBytes.Length);
            // Scales to exactly width by height without keeping the aspect ratio; filtering is on.
            Bitmap resizedBitmap = Bitmap.CreateScaledBitmap(myBitmap, width, height, true);
            Stream stream = new MemoryStream();
            // PNG is lossless, so the quality of 100 has no effect on the output.
            resizedBitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
            return StreamToByteArray(stream);
        }

        private byte[] StreamToByteArray(Stream stream)
        {
            // Compress leaves the position at the end, so the stream must be rewound or Read would
            // return no bytes.
            stream.Position = 0;
            byte[] returnByteArray = new byte[stream.Length];
            int numBytesRead = 0;
            // Read can return fewer bytes than requested, so the loop keeps reading at the offset
            // until the array is full.
            while (numBytesRead < stream.Length)
            {
                numBytesRead += stream.Read(returnByteArray, numBytesRead, Convert.ToInt32(stream.Length) - numBytesRead);
            }
            return returnByteArray;
        }
    }
}
