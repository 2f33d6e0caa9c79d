// Stand-in for the Stormlion.ImageCropper package, which no registry here serves: only the members
// galsarex/UI/IconNavigation/AddIconButton.xaml.cs and the Android head call. No camera or photo
// library exists here, so Show hands Success the image file named by the environment variable
// GALSAREX_PHOTO_FILE (as if the user had picked and cropped it) and does nothing when it is unset.
using System;
using Xamarin.Forms;

namespace Stormlion.ImageCropper
{
    public class ImageCropper
    {
        public enum CropShapeType
        {
            Rectangle,
            Oval
        }

        public string SelectSourceTitle { get; set; }
        public string TakePhotoTitle { get; set; }
        public string PhotoLibraryTitle { get; set; }
        public string PageTitle { get; set; }
        public int AspectRatioX { get; set; }
        public int AspectRatioY { get; set; }
        public CropShapeType CropShape { get; set; }
        public Action<string> Success { get; set; }

        public void Show(Page page)
        {
            string imageFile = Environment.GetEnvironmentVariable("GALSAREX_PHOTO_FILE");
            if (string.IsNullOrEmpty(imageFile))
            {
                return;
            }
            Success?.Invoke(imageFile);
        }
    }
}

namespace Stormlion.ImageCropper.Droid
{
    // Called by the Android head's MainActivity (Init in OnCreate, OnActivityResult with
    // int, Android.App.Result, Android.Content.Intent); there is no camera activity to set up or
    // answer.
    public static class Platform
    {
        public static void Init()
        {
        }

        public static void OnActivityResult(int requestCode, object resultCode, object data)
        {
        }
    }
}
