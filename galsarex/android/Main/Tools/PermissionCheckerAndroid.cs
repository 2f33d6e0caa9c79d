/*
 * Maps Android's camera permission status onto the shared CameraPermission values, and asks the
 * user for camera access on the main thread through MainActivity.
 */
using System;
using Android.Content.PM;
using Android.Support.V4.Content;
using static galsarex.Tools.PermissionHandler;
using Android;
using Android.App;
using Android.Content;
using Android.Support.V4.App;
using Xamarin.Forms;
using static Android.Support.V4.App.ActivityCompat;

namespace galsarex.android.Main.Tools
{
    class PermissionCheckerAndroid : PermissionChecker
    {
        public override CameraPermission GetNativeCameraPermission()
        {
            // Checks against the application context; no activity is needed for the check.
            Permission permissionResult = ContextCompat.CheckSelfPermission(Android.App.Application.Context, Manifest.Permission.Camera);
            // We could just check whether the result is DENIED, but checking for AUTHORIZED and UNKNOWN seems more solid
            if(permissionResult == Permission.Granted) 
            {
                return CameraPermission.Authorized;
            }
            else if(permissionResult == Permission.Denied) 
            {
                // Denied is returned without distinguishing a permission never requested from one
                // refused.
                return CameraPermission.Denied;
            }
            else
            {
                return CameraPermission.Unknown;
            }
        }

        public override void RequestCameraPermission()
        {
            Console.WriteLine("PermissionCheckerAndroid - Attempting to request camera permission");
            var cameraPermission = Android.Manifest.Permission.Camera;
            // The request is posted to the main thread, so this method returns before any dialog
            // appears. Exceptions thrown there are caught inside the lambda and never reach the
            // caller.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // 8 is the request code Android hands back with the activity's permission
                    // result, where it can be matched to this request.
                    ActivityCompat.RequestPermissions(MainActivity.Instance, new string[] {cameraPermission}, 8);
                }
                catch (Exception e)
                {
                    Console.WriteLine($"PermissionCheckerAndroid - >> ERROR << - Failed to request permission for camera with exception {e}");
                }
            });
        }

    }
}
