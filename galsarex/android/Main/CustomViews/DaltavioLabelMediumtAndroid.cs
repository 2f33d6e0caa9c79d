/*
 * Android renderer for DaltavioLabelMedium. It registers each label with the shared
 * TextAlignmentHandlerAndroid and sets it to Bold when AndroidBold is on. It re-runs the alignment
 * adjustment on visibility changes and on every element property change, at most once per 50 ms.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using galsarex.android.Main.Tools;
using galsarex.Tools;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioLabelMedium), typeof(galsarex.android.Main.CustomViews.DaltavioLabelMediumtAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioLabelMediumtAndroid : Xamarin.Forms.Platform.Android.LabelRenderer
    {
        private DaltavioLabelMedium label;
        /// <summary>
        /// MinValue lets the first ResetAlignment call through the throttle.
        /// </summary>
        private DateTime lastUpdate = DateTime.MinValue;

        public DaltavioLabelMediumtAndroid(Context context) : base(context)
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
            var label = e.NewElement as DaltavioLabelMedium;
            if (label != null)
            {
                this.label = label;
                TextAlignmentHandlerAndroid.Instance().AddLabel(label);
            }
            
            // Make it bold on Android
            if (label != null && label.AndroidBold && label.FontAttributes != FontAttributes.Bold)
            {
                // Assigning Bold replaces the whole value, so Bold|Italic becomes Bold alone. The
                // check also skips labels that are exactly Bold already.
                label.FontAttributes = FontAttributes.Bold;
            }
        }

        protected override void OnVisibilityChanged(Android.Views.View changedView, [GeneratedEnum] Android.Views.ViewStates visibility)
        {
            base.OnVisibilityChanged(changedView, visibility);
            ResetAlignment();
        }

        /// <summary>
        /// Any property change, Text included, asks for realignment, subject to the same 50 ms
        /// throttle.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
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
