// Stand-in for Xamarin.Forms' Android platform (Xamarin.Forms.Platform.Android.dll) as far as the
// head calls it: Forms.Init installs Forms' platform services on the app's main thread (Looper),
// FormsAppCompatActivity lays the main page out at a phone's screen size, passes the activity's
// lifecycle and back button to the application, gives its pages and views what their renderers would
// (appearing, dialogs, layout when they change, focus, scrolling), and the renderer base classes can
// be handed an element.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    // The platform's dialogs: an alert or action sheet a page shows is printed and stays open until
    // whoever plays the user takes it and answers it (SetResult).
    public static class Dialogs
    {
        public static readonly BlockingCollection<object> Open = new BlockingCollection<object>();

        internal static void Show(object dialog, string text)
        {
            Console.WriteLine("Dialog - " + text);
            Open.Add(dialog);
        }
    }

    public static class Forms
    {
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            // As Forms' own Init: the renderers the loaded assemblies export ([assembly: ExportRenderer]).
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new PropertyStore());
            MessagingCenter.Unsubscribe<Page, AlertArguments>(Dialogs.Open, Page.AlertSignalName);
            MessagingCenter.Subscribe<Page, AlertArguments>(Dialogs.Open, Page.AlertSignalName, (page, alert) =>
                Dialogs.Show(alert, alert.Title + ": " + alert.Message + " [" + alert.Accept + " | " + alert.Cancel + "]"));
            MessagingCenter.Unsubscribe<Page, ActionSheetArguments>(Dialogs.Open, Page.ActionSheetSignalName);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Dialogs.Open, Page.ActionSheetSignalName, (page, sheet) =>
                Dialogs.Show(sheet, sheet.Title + " [" + string.Join(" | ", sheet.Buttons) + " | " + sheet.Cancel + "]"));
        }

        // A phone of 360 x 640 points at 3 pixels per point.
        class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        // Application.Properties, kept in the app's data folder as Forms does on Android.
        class PropertyStore : IDeserializer
        {
            readonly string file = Path.Combine(Android.App.Application.DataDir, "PropertyStore.forms");
            readonly DataContractSerializer serializer = new DataContractSerializer(typeof(Dictionary<string, object>));

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(file))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                using (FileStream stream = File.OpenRead(file))
                {
                    return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                using (FileStream stream = File.Create(file))
                {
                    serializer.WriteObject(stream, new Dictionary<string, object>(properties));
                }
                return Task.CompletedTask;
            }
        }

        class AndroidPlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;
            public string RuntimePlatform => Device.Android;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Looper.MainLooper.PostDelayed(() =>
                {
                    if (callback())
                    {
                        StartTimer(interval, callback);
                    }
                }, interval);
            }

            public Ticker CreateTicker() => new LooperTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            // As Forms does on Android: an activity that views the address.
            public void OpenUriAction(Uri uri) => global::Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView).SetData(global::Android.Net.Uri.Parse(uri.ToString())));
            public void QuitApplication() => Looper.MainLooper.Quit();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(-1, -1));

            // Android's default text sizes.
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Title: return 24;
                    case NamedSize.Subtitle: return 16;
                    default: return 14;
                }
            }
        }

        // Animation frames every 16 ms on the main thread.
        class LooperTicker : Ticker
        {
            int run;

            protected override void EnableTimer() => Tick(++run);
            protected override void DisableTimer() => run++;

            void Tick(int current)
            {
                Looper.MainLooper.PostDelayed(() =>
                {
                    if (current == run)
                    {
                        SendSignals();
                        Tick(current);
                    }
                }, TimeSpan.FromMilliseconds(16));
            }
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        Application application;
        bool started;
        static readonly HashSet<Element> attached = new HashSet<Element>();
        static Page shownPage;

        // Lays the main page out at the screen's size now and whenever it is replaced; every page and
        // view shown (the main page, pages pushed on it) is rendered. A page sends its alerts and
        // action sheets only once it is.
        protected void LoadApplication(Application application)
        {
            this.application = application;
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                {
                    AttachAll(application.MainPage);
                    LayoutMainPage();
                    ShowPage();
                }
            };
            application.DescendantAdded += (sender, e) => Attach(e.Element);
            if (application.MainPage != null)
            {
                AttachAll(application.MainPage);
            }
            LayoutMainPage();
            shownPage = null;
            ShowPage();
        }

        // The page on screen (the main page, or the top of its navigation stack) appears and the
        // one it replaces disappears, as their renderers report it.
        static void ShowPage()
        {
            Page page = Application.Current?.MainPage;
            while (page is NavigationPage navigation && navigation.CurrentPage != null)
            {
                page = navigation.CurrentPage;
            }
            if (page == shownPage)
            {
                return;
            }
            Page hidden = shownPage;
            shownPage = page;
            ((IPageController)hidden)?.SendDisappearing();
            ((IPageController)page)?.SendAppearing();
        }

        void LayoutMainPage()
        {
            application.MainPage?.Layout(new Rectangle(Point.Zero, Device.Info.ScaledScreenSize));
        }

        static void AttachAll(Element element)
        {
            Attach(element);
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                AttachAll(child);
            }
        }

        // What the renderers do for each view, once: it is marked as having a renderer, so Forms
        // lays it out again when it changes; it takes or leaves the focus when asked (a picker's
        // dialog opens and closes with it); and a scroll view scrolls when asked (to within its
        // content) and reports that it is done.
        static void Attach(Element element)
        {
            if (!attached.Add(element))
            {
                return;
            }
            if (element is VisualElement view)
            {
                view.IsPlatformEnabled = true;
                view.FocusChangeRequested += (sender, e) =>
                {
                    ((IElementController)view).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
                    e.Result = true;
                };
            }
            if (element is NavigationPage navigationPage)
            {
                navigationPage.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(NavigationPage.CurrentPage))
                    {
                        ShowPage();
                    }
                };
            }
            if (element is ScrollView scrollView)
            {
                scrollView.ScrollToRequested += (sender, e) =>
                {
                    Point point = e.Mode == ScrollToMode.Element ? scrollView.GetScrollPositionForElement((VisualElement)e.Element, e.Position) : new Point(e.ScrollX, e.ScrollY);
                    scrollView.SetScrolledPosition(Math.Max(0, Math.Min(point.X, scrollView.ContentSize.Width - scrollView.Width)), Math.Max(0, Math.Min(point.Y, scrollView.ContentSize.Height - scrollView.Height)));
                    scrollView.SendScrollFinished();
                };
            }
        }

        protected internal override void OnStart()
        {
            base.OnStart();
            if (started)
            {
                application?.SendResume();
            }
            else
            {
                application?.SendStart();
            }
            started = true;
        }

        protected internal override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }

        // The back button goes to the page on screen first (a navigation page pops).
        public override void OnBackPressed()
        {
            if (application?.MainPage?.SendBackButtonPressed() != true)
            {
                base.OnBackPressed();
            }
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public abstract class VisualElementRenderer<TElement> : AViewGroup where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }

        protected bool AutoPackage { get; set; }
        public TElement Element { get; private set; }
        public AViewGroup ViewGroup => this;

        // Hands the renderer its element, as Forms' platform does when it builds the page's views.
        public void SetElement(VisualElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = (TElement)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, Element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }

        // Creates the native control for the first element.
        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (Control == null && e.NewElement != null)
            {
                Control = (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);
            }
            base.OnElementChanged(e);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }
    }

    public class EntryRenderer : ViewRenderer<Entry, global::Android.Widget.EditText>
    {
        public EntryRenderer(Context context) : base(context) { }
    }

    public class EditorRenderer : ViewRenderer<Editor, global::Android.Widget.EditText>
    {
        public EditorRenderer(Context context) : base(context) { }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context) { }
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        public ProgressBarRenderer(Context context) : base(context) { }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context) { }

        // As Forms does, the native list gets a header row (for the ListView's Header) when it is made.
        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            bool created = Control == null;
            base.OnElementChanged(e);
            if (created && Control != null)
            {
                Control.AddHeaderView(new AViewGroup(Context));
            }
        }
    }

    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context) { }
    }

    public class ScrollViewRenderer : AViewGroup
    {
        VisualElement element;

        public ScrollViewRenderer(Context context) : base(context) { }

        public void SetElement(VisualElement element)
        {
            VisualElement oldElement = this.element;
            this.element = element;
            OnElementChanged(new VisualElementChangedEventArgs(oldElement, element));
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e) { }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context) { }
    }
}
