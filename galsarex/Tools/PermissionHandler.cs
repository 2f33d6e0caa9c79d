/*
 * Routes camera-permission queries and requests to a platform PermissionChecker registered through
 * SetPermissionChecker. Until one is set, GetCameraPermission logs an error and returns Unknown,
 * and RequestCameraPermission only logs an error.
 */
using System;

namespace galsarex.Tools
{
    public class PermissionHandler
    {
        public enum CameraPermission
        {
            NotDetermined,
            Authorized,
            Denied,
            /// <summary>
            /// Unknown is also the value returned when no checker is registered.
            /// </summary>
            Unknown
        }

        public abstract class PermissionChecker
        {
            public abstract void RequestCameraPermission();
            public abstract CameraPermission GetNativeCameraPermission();
        }

        static PermissionChecker currentPermissionChecker = null;

        public static CameraPermission GetCameraPermission()
        {
            if(currentPermissionChecker == null)
            {
                Console.WriteLine("PermissionHandler - >> ERROR << - current permission checker is null.");
                return CameraPermission.Unknown;
            }

            return currentPermissionChecker.GetNativeCameraPermission();
        }

        public static void RequestCameraPermission()
        {
            if (currentPermissionChecker == null)
            {
                Console.WriteLine("PermissionHandler - >> ERROR << - current permission checker is null.");
                return;
            }

            currentPermissionChecker.RequestCameraPermission();
        }


        /// <summary>
        /// Replaces any earlier checker. Passing null puts both calls back into their logging
        /// fallback.
        /// </summary>
        public static void SetPermissionChecker(PermissionChecker permissionChecker)
        {
            currentPermissionChecker = permissionChecker;
        }
    }
}
