/*
 * Exposes image compression and resizing as static calls that forward to a platform-provided
 * IImageHandler held in the static Handler field.
 */
using System;

namespace galsarex.Tools
{
    public class ImageHandler
    {
        public interface IImageHandler
        {
            byte[] CompressImage(byte[] imageAsBytes, double quality);
            byte[] ResizeImage(byte[] imageAsBytes, int width, int height);
        }

        public static IImageHandler Handler;

        public static byte[] CompressImage(byte[] imageAsBytes, double quality)
        {
            // Without a handler, both methods log an error and return null instead of throwing, so
            // callers must expect a null byte array.
            if (Handler != null)
            {
                return Handler.CompressImage(imageAsBytes, quality);
            }

            Console.WriteLine("ImageHandler - >> ERROR << - Compress image called, but ImageConverter was null");
            return null;
        }

        public static byte[] ResizeImage(byte[] imageAsBytes, int width, int height)
        {
            if (Handler != null)
            {
                return Handler.ResizeImage(imageAsBytes, width, height);
            }

            Console.WriteLine("ImageHandler - >> ERROR << - ResizeImage called, but ImageConverter was null");
            return null;
        }
    }

}
