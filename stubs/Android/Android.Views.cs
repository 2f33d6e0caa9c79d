// Stand-in for Mono.Android's Android.Views, Android.Views.InputMethods and Android.Widget types the
// head calls. Views hold their state but nothing is drawn; LayoutInflater builds a view tree from
// the app's layout files.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.Content.Res;

namespace Android.Views
{
    public enum TextAlignment { Center = 4 }

    public enum ViewStates { }

    public enum MotionEventActions { Down = 0, Up = 1 }

    public class MotionEvent : Java.Lang.Object
    {
        public MotionEventActions Action { get; private set; }

        /// <summary>
        /// Only the action is kept: the coordinates are dropped, so GetX and GetY give 0, where
        /// Android returns the x and y passed here.
        /// </summary>
        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent { Action = action };
        }

        public float GetX() => 0;
        public float GetY() => 0;
    }

    public class View : Java.Lang.Object
    {
        internal int Id;

        public View(Context context)
        {
            Context = context;
        }

        internal Context Context { get; }
        public Android.Content.Res.Resources Resources => Context.Resources;
        /// <summary>
        /// Never set, so always 0, because nothing lays out views here, whereas Android reports the
        /// size from layout.
        /// </summary>
        public int Width { get; }
        public int Height { get; }
        public float Elevation { get; set; }
        public float ScaleY { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public IBinder WindowToken => null;

        public T FindViewById<T>(int id) where T : View
        {
            return (T)Find(id);
        }

        internal virtual View Find(int id) => Id == id ? this : null;

        public void ClearFocus() { }
        public void SetPadding(int left, int top, int right, int bottom) { }
        public void SetBackground(Drawable background) { }
        public void SetBackgroundColor(Color color) { }

        public void SetBackgroundResource(int resid)
        {
            SetBackground(ResourcesCompat.GetDrawable(Resources, resid, null));
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;
        protected virtual void OnVisibilityChanged(View changedView, ViewStates visibility) { }
        protected virtual void OnDetachedFromWindow() { }
    }

    public class ViewGroup : View
    {
        internal readonly List<View> Children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        internal override View Find(int id) => base.Find(id) ?? Children.Select(c => c.Find(id)).FirstOrDefault(v => v != null);

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;
        protected virtual bool DrawChild(Canvas canvas, View child, long drawingTime) => true;
    }

    public class Window : Java.Lang.Object
    {
        internal Window(Context context)
        {
            DecorView = new View(context);
        }

        public View DecorView { get; }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;

        internal LayoutInflater(Context context)
        {
            this.context = context;
        }

        // Builds the views of a layout file: each element names an Android.Widget class, android:id
        // gives its id from the Resource class.
        public View Inflate(int resource, ViewGroup root)
        {
            // The root is ignored, so the new view is returned and not attached, whereas Android
            // adds it to a non-null root and returns the root.
            return Create(XElement.Load(context.Resources.GetFile(resource)));
        }

        View Create(XElement element)
        {
            View view = (View)Activator.CreateInstance(typeof(LayoutInflater).Assembly.GetType("Android.Widget." + element.Name.LocalName), context);
            string id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null)
            {
                view.Id = context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", context.PackageName);
            }
            (view as ViewGroup)?.Children.AddRange(element.Elements().Select(Create));
            return view;
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    // No soft keyboard is ever shown.
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => false;
    }
}

namespace Android.Widget
{
    using View = Android.Views.View;
    using ViewGroup = Android.Views.ViewGroup;

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }

        public string Text { get; set; }

        public void SetMaxLines(int maxLines) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public void SetImageResource(int resId)
        {
            SetImageDrawable(ResourcesCompat.GetDrawable(Resources, resId, null));
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }

        public Drawable ProgressDrawable { get; set; }
    }

    public interface IListAdapter { }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
    {
        public abstract int Count { get; }
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        public abstract T this[int position] { get; }
    }

    public class AdapterView : ViewGroup
    {
        public AdapterView(Context context) : base(context) { }

        // Raised by a tap on an item: whoever plays the user taps with PerformItemClick.
        public event EventHandler<ItemClickEventArgs> ItemClick;

        // As Android's: calls the item click listener, if any, with the tapped row's position in the
        // list (header rows included).
        public bool PerformItemClick(View view, int position, long id)
        {
            EventHandler<ItemClickEventArgs> handler = ItemClick;
            handler?.Invoke(this, new ItemClickEventArgs(position));
            return handler != null;
        }

        public class ItemClickEventArgs : EventArgs
        {
            internal ItemClickEventArgs(int position)
            {
                Position = position;
            }

            public int Position { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Context context) : base(context) { }

        public IListAdapter Adapter { get; set; }

        // Header rows come before the adapter's rows, so they shift the positions of item clicks.
        public int HeaderViewsCount { get; private set; }

        internal void AddHeaderView(View view)
        {
            Children.Add(view);
            HeaderViewsCount++;
        }
    }
}
