/*
 * Logs the app's Java heap usage every 5 seconds through a Xamarin.Forms timer;
 * PrintUsedMemorySize returns true so the timer keeps running. OnMemoryTrack logs the percentage
 * of device memory available, using ActivityManager.
 */
using System;
using System.Timers;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Java.Lang;
using Xamarin.Forms;

namespace galsarex.android.Main.Tools
{
    class MemoryTracker
    {
        public static void InitializeMemoryTracker()
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(5000), PrintUsedMemorySize);
        }

        public static bool PrintUsedMemorySize()
        {
            long freeSize = 0L;
            long totalSize = 0L;
            // Stays -1 if the runtime query throws. The log then shows 0, because -1 / 1000000 is
            // 0 in long division.
            long usedSize = -1L;
            try
            {
                Java.Lang.Runtime info = Java.Lang.Runtime.GetRuntime();
                freeSize = info.FreeMemory();
                totalSize = info.TotalMemory();
                usedSize = totalSize - freeSize;
            }
            catch (Java.Lang.Exception e)
            {
                e.PrintStackTrace();
            }
            // Divides by 1,000,000 to give decimal megabytes: 52,428,800 bytes logs as 52.
            Console.WriteLine($"MemoryTracker - Used Memory = {usedSize / 1000000}" + " MB");
            // Returning false here would stop the timer.
            return true;
        }

        private static bool OnMemoryTrack()
        {
            var activityManager = (ActivityManager) Android.App.Application.Context.GetSystemService(Context.ActivityService);
            ActivityManager.MemoryInfo memoryInfo = new ActivityManager.MemoryInfo();
            activityManager.GetMemoryInfo(memoryInfo);

            PrintMemoryInfo(memoryInfo);
            
            return true;
        }

        private static void PrintMemoryInfo(ActivityManager.MemoryInfo memoryInfo)
        {
            string lowMemory = "";
            if (memoryInfo.LowMemory)
            {
                lowMemory = ">> WARNING << - Low memory!";
            }

            // The division is done on longs before conversion, so the result is whole MiB:
            // 1,610,612,736 gives 1536.
            double availableMemory = memoryInfo.AvailMem / (1024 * 1024);
            // Example: 1.5 GiB available out of 4 GiB total gives 37.5.
            double percentAvail = memoryInfo.AvailMem / (double) memoryInfo.TotalMem * 100.0;

            Console.WriteLine($"MemoryTracker - PercentAvail = " + percentAvail + " " + lowMemory);
        }

    }
}
