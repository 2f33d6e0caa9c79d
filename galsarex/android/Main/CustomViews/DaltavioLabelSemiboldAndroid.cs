/*
 * Android renderer for DaltavioLabelSemibold. It registers each label with the shared
 * TextAlignmentHandlerAndroid and adds the Bold flag when AndroidBold is on. On visibility changes
 * it re-runs the alignment adjustment, at most once per 50 ms.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using galsarex.android.Main.Tools;
using galsarex.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioLabelSemibold), typeof(galsarex.android.Main.CustomViews.DaltavioLabelSemiboldAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioLabelSemiboldAndroid : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        private DaltavioLabelSemibold label;
        /// <summary>
        /// MinValue lets the first ResetAlignment call through the throttle.
        /// </summary>
        private DateTime lastUpdate = DateTime.MinValue;

        public DaltavioLabelSemiboldAndroid(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            UpdateFontFamily(e);
        }

        private void UpdateFontFamily(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            // This local shadows the field, which changes only when the cast succeeds.
            DaltavioLabelSemibold label = e.NewElement as DaltavioLabelSemibold;
            if (label != null)
            {
                this.label = label;
                TextAlignmentHandlerAndroid.Instance().AddLabel(label);
            }
            
            // HasFlag and |= keep the other attributes, so Italic becomes Bold|Italic. This
            // differs from the medium label, which replaces the value.
            if (label != null && label.AndroidBold && !label.FontAttributes.HasFlag(FontAttributes.Bold))
            {
                label.FontAttributes |= FontAttributes.Bold;
            }
        }

        protected override void OnVisibilityChanged(Android.Views.View changedView, [Android.Runtime.GeneratedEnum] Android.Views.ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            ResetAlignment();
        }

        private void ResetAlignment()
        {
            // Runs only when a label is set and more than 50 ms have passed since the last
            // adjustment.
            if (label != null && lastUpdate.AddMilliseconds(50) < DateTime.Now)
            {
                TextAlignmentHandler.AdjustLabelAlignment(label);
                lastUpdate = DateTime.Now;
            }
        }
    }
}
