/*
 * Holds the single shared set of labels registered by the label renderers. ResetAlignments re-runs
 * TextAlignmentHandler's adjustment over all of them on the main thread.
 */
using System.Collections.Generic;
using Android.Content;
using galsarex.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace galsarex.android.Main.Tools
{
    class TextAlignmentHandlerAndroid
    {
        private static TextAlignmentHandlerAndroid instance;

        public static TextAlignmentHandlerAndroid Instance()
        {
            if (instance == null)
            {
                instance = new TextAlignmentHandlerAndroid();
            }

            return instance;
        }

        /// <summary>
        /// Being a set, registering the same label again adds nothing.
        /// </summary>
        private HashSet<Label> labels = new HashSet<Label>();

        public void ResetAlignments()
        {
            // Returns at once; the adjustment loop runs later on the main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                foreach (var label in labels)
                {
                    TextAlignmentHandler.AdjustLabelAlignment(label);
                }
            });
        }

        public void AddLabel(Label label)
        {
            labels.Add(label);
        }

    }
}
