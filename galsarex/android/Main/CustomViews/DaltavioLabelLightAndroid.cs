/*
 * Android renderer for DaltavioLabelLight. It registers each label with the shared
 * TextAlignmentHandlerAndroid and applies the label's LineCount as the native max-lines limit. On
 * visibility changes it re-runs TextAlignmentHandler's alignment adjustment, at most once per 50
 * ms.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using galsarex.android.Main.Tools;
using galsarex.Tools;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioLabelLight), typeof(galsarex.android.Main.CustomViews.DaltavioLabelLightAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioLabelLightAndroid : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        private DaltavioLabelLight label;
        /// <summary>
        /// MinValue lets the first ResetAlignment call pass the 50 ms throttle.
        /// </summary>
        private DateTime lastUpdate = DateTime.MinValue;

        public DaltavioLabelLightAndroid(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            SetMaxLines(e);
        }


        private void SetMaxLines(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            // This local shadows the field. The field is updated only when the cast succeeds, so a
            // null or foreign element keeps the previous label in the field.
            var label = e.NewElement as DaltavioLabelLight;
            if (label != null)
            {
                this.label = label;
                // Once registered, the label is also adjusted whenever
                // TextAlignmentHandlerAndroid.ResetAlignments runs.
                TextAlignmentHandlerAndroid.Instance().AddLabel(label);
            }

            if (label != null)
            {
                int maxLines = label.LineCount;
                // A LineCount of exactly 1000 skips the call, so the native view keeps its current
                // max-lines setting.
                if (maxLines == 1000)
                {
                    return;
                }
                // To (seemingly) fix weird visual bug on android
                Control?.SetMaxLines(maxLines);
            }
            else
            {
                // Also reached when the element detaches, because NewElement is then null.
                Console.WriteLine($"DaltavioLabelLightAndroid - >> ERROR << - failed to reference e.NewElement as DaltavioLabelLight");
            }        
        }

        protected override void OnVisibilityChanged(Android.Views.View changedView, [Android.Runtime.GeneratedEnum] Android.Views.ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            ResetAlignment();
        }

        private void ResetAlignment()
        {
            // Throttle example: with lastUpdate at 12:00:00.000, a change at .030 is skipped,
            // while one at .060 runs and moves lastUpdate to .060.
            if (label != null && lastUpdate.AddMilliseconds(50) < DateTime.Now)
            {
                TextAlignmentHandler.AdjustLabelAlignment(label);
                lastUpdate = DateTime.Now;
            }
        }
    }
}
