/*
 * Android scroll renderer for DaltavioScheduleItemScrollView that reports touches to the view's
 * ScheduleItem. Each touch event first initializes its sidecar. A finger lift also reports the
 * release. Every event then goes on to normal scroll handling.
 */
using System;
using Android.Content;
using Android.Views;
using galsarex.UI.Menu.Schedule;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioScheduleItemScrollView), typeof(galsarex.android.Main.CustomViews.DaltavioScheduleItemScrollViewAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioScheduleItemScrollViewAndroid : ScrollViewRenderer
    {
        private readonly Context context;
        /// <summary>
        /// Kept from the last element change of this type; it is not cleared when the element
        /// detaches.
        /// </summary>
        private DaltavioScheduleItemScrollView daltavioScheduleItemScrollView;

        public DaltavioScheduleItemScrollViewAndroid(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            var scrollView = e.NewElement as DaltavioScheduleItemScrollView;
            if (scrollView != null)
            {
                daltavioScheduleItemScrollView = scrollView;
            }
        }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            if (daltavioScheduleItemScrollView?.ScheduleItem != null)
            {
                // Runs on every touch event, moves included, so it is called many times per
                // gesture.
                daltavioScheduleItemScrollView.ScheduleItem.InitializeSidecar();
            }
            
            if (ev.Action == MotionEventActions.Up)
            {
                Console.WriteLine($"DaltavioScheduleCellScrollViewAndroid - On finger released. Scrolling to nearest neighbour");
                // The null-conditionals make this a no-op when there is no view or schedule item.
                daltavioScheduleItemScrollView?.ScheduleItem?.OnTouchReleased();
            }

            // Every event still goes to the base, so scrolling itself is unchanged.
            return base.OnTouchEvent(ev);
        }
    }
}
