/*
 * Vibrates with fixed patterns for activity and question events, but only when the app's current
 * foreground or background state allows vibrations. Each override checks MuteVibrations, logs,
 * then calls Vibrate with its pattern. The External and Internal variants of each event use
 * identical patterns here, so the state check decides whether anything happens. Vibrate uses the
 * VibrationEffect API on SDK 26 and above and the array API below that, and catches any exception.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using galsarex.Core;

namespace galsarex.android.Main.Core
{
    class SoundVibrationManagerAndroid : SoundVibrationManager
    {
        /// <summary>
        /// Fetched once in the constructor from the application context.
        /// </summary>
        private Vibrator vibrator;

        public SoundVibrationManagerAndroid()
        {
            vibrator = (Vibrator) Android.App.Application.Context.GetSystemService(Context.VibratorService);
        }

        public override void OnActivityDoneExternal()
        {
            if (MuteVibrations()) return;
            // Patterns alternate off and on durations in ms, starting with a delay. {0, 1000}
            // starts at once and vibrates for 1 s.
            long[] vibrationPattern = new long[] {0, 1000};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityDoneInternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 1000};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityHalfwayExternal()
        {
            if (MuteVibrations()) return;
            // A single 500 ms buzz, half the length used for done events.
            long[] vibrationPattern = new long[] {0, 500};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityHalfwayInternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 500};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityReminderExternal()
        {
            if (MuteVibrations()) return;
            // Two 250 ms buzzes separated by a 125 ms pause, 625 ms in total.
            long[] vibrationPattern = new long[] {0, 250, 125, 250};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityReminderInternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 250, 125, 250};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityStartExternal()
        {
            if (MuteVibrations()) return;
            // Three 250 ms buzzes with 125 ms gaps, 1000 ms in total.
            long[] vibrationPattern = new long[] {0, 250, 125, 250, 125, 250};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnActivityStartInternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 250, 125, 250, 125, 250};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnQuestionStartExternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 1000};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        public override void OnQuestionStartInternal()
        {
            if (MuteVibrations()) return;
            long[] vibrationPattern = new long[] {0, 1000};
            PrintVibrationInfo(vibrationPattern);
            Vibrate(vibrationPattern);
        }

        private void Vibrate(long[] vibrationPattern)
        {
            try
            {
                // A failure to parse the SDK string lands in the catch below, so no vibration
                // happens in that case.
                int sdkVersion = Int32.Parse(Build.VERSION.Sdk);
                if (sdkVersion >= 26)
                {
                    // A repeat index of -1 makes the waveform play once.
                    vibrator.Vibrate(VibrationEffect.CreateWaveform(vibrationPattern, -1));
                }
                else
                {
                    // The pre-26 overload takes the same pattern and repeat index.
                    vibrator.Vibrate(vibrationPattern, -1);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"SoundVibrationManagerAndroid - Failed to vibrate with exception {e}");
            }
        }

        /// <summary>
        /// Returns false (vibrate) when the app is in the foreground with internal vibrations
        /// allowed, or in the background with external vibrations allowed. In every other state,
        /// including neither flag set, it returns true. User settings are loaded on each check.
        /// </summary>
        private bool MuteVibrations()
        {
            if (Phone.Instance.ApplicationStateManager.ApplicationInForeground && 
                Phone.Instance.Repository.LoadUserSettings().AllowInternalVibrations)
            {
                return false;
            }
            else if (Phone.Instance.ApplicationStateManager.ApplicationInBackground &&
                Phone.Instance.Repository.LoadUserSettings().AllowExternalVibrations)
            {
                return false;
            }
            else
            {
                Console.WriteLine($"SoundVibrationsManagerAndroid - Attemptings vibrations at {DateTime.Now}, " +
                                  $"but vibrations are now allowed at this state");
                return true;
            }
        }

        /// <summary>
        /// Logging only; it has no effect on the vibration.
        /// </summary>
        private void PrintVibrationInfo(long[] vibrationPattern)
        {
            Console.WriteLine($"SoundVibrationManagerAndroid - Initiating vibration {vibrationPattern} pattern at {DateTime.Now}");
        }
    }
}
