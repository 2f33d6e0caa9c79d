/*
 * Forwards app-rating requests to the IAppRater held in the static AppRater field, which must be
 * assigned before use; while it is null, rating only writes a log line.
 */
using System;
using Xamarin.Forms;

namespace galsarex.Tools
{
    class AppRateHandler
    {
        public interface IAppRater {
            void RateApp();
        }

        public static IAppRater AppRater;

        public static void RateApp() {
            if (AppRater != null) {
                AppRater.RateApp();
            } else {
                Console.WriteLine("AppRateHandler - Failed to rate app as AppRater was null");
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; the null check runs first so the
        /// parental gate is never shown when no rating could follow.
        /// </summary>
        public static async void RateAppWithParentalGate(Page page) {
            if (AppRater == null) {
                Console.WriteLine("AppRateHandler - Failed to rate app as AppRater was null");
                return;
            }

            bool parentalConfirmation = await ParentalGate.LaunchParentalGate(page);
            if (parentalConfirmation) {
                RateApp();
            }

        }
    }
}
