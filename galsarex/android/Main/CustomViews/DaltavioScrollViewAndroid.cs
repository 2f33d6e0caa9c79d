/*
 * Android scroll renderer for DaltavioScrollView that lets a gesture scroll only while its total
 * vertical movement exceeds its total horizontal movement. OnInterceptTouchEvent resets the totals
 * and the previous point when a finger goes down. OnTouchEvent passes the next event straight
 * through, then adds absolute movement for each later event. It either forwards the event to the
 * base scroll view or returns false.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using galsarex.UI.Menu.Schedule;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(galsarex.DaltavioScrollView), typeof(galsarex.android.Main.CustomViews.DaltavioScrollViewAndroid))]
namespace galsarex.android.Main.CustomViews
{
    class DaltavioScrollViewAndroid : ScrollViewRenderer
    {
        private readonly Context context;
        private ScheduleView scheduleView;

        public DaltavioScrollViewAndroid(Context context) : base(context)
        {
            this.context = context;
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);

            var scrollView = e.NewElement as DaltavioScrollView;
            if (scrollView != null && scrollView.ScheduleView != null)
            {
                scheduleView = scrollView.ScheduleView;
            }
        }

        /// <summary>
        /// Sums of absolute per-event movement since the last finger down, in view coordinates.
        /// </summary>
        private float verticalPointsScrolled = 0;
        private float horizontalPointsScrolled = 0;

        private float yPrev;
        private float xPrev;

        /// <summary>
        /// Set on finger down so the next OnTouchEvent goes straight to the base without adding any
        /// movement.
        /// </summary>
        private bool onDown;

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            float y = ev.GetY();
            float x = ev.GetX();
            // Only Down resets the state; the intercept decision itself is always left to the
            // base.
            if (ev.Action == MotionEventActions.Down)
            {
                Console.WriteLine($"DaltavioScrollViewAndroid - On finger pressed down!");
                verticalPointsScrolled = 0;
                horizontalPointsScrolled = 0;
                onDown = true;
                yPrev = y;
                xPrev = x;
            }
            
            return base.OnInterceptTouchEvent(ev);
        }
        
        public override bool OnTouchEvent(MotionEvent ev)
        {
            if(onDown)
            {
                onDown = false;
                return base.OnTouchEvent(ev);
            }
           
            float y = ev.GetY();
            float x = ev.GetX();
            // Example: moving from (100,100) to (104,110) gives totals of 10 vertical and 4
            // horizontal, so scrolling is allowed. Moving on to (112,112) gives totals of 12 and
            // 12, so that event is refused.
            float diffY = Math.Abs(y - yPrev);
            float diffX = Math.Abs(x - xPrev);
            verticalPointsScrolled += diffY;
            horizontalPointsScrolled += diffX;

            xPrev = x;
            yPrev = y;
            
            bool allowVerticalScroll = verticalPointsScrolled > horizontalPointsScrolled;

            if (allowVerticalScroll)
            {
                return base.OnTouchEvent(ev);
            }
            else
            {
                // A tie counts as horizontal, and returning false leaves the event unconsumed by
                // this view.
                return false;
            }
        }
    }
}
