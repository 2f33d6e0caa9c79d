// Stand-in for the CarouselView.FormsPlugin package, which no registry here serves: only the
// members the carousel pages (galsarex/UI/Carousel, galsarex/UI/Onboarding) use. ItemsSource holds
// one DataTemplate per page; the control shows the page at Position, and a swipe moves Position by
// one. The indicator properties are kept but no page dots are drawn.
using System.Collections;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Pages appear by swapping Content on each change of Position or ItemsSource, with no slide
    /// between them, where the package pages with native views. Gestures are the only swipe source
    /// here.
    /// </summary>
    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(CarouselViewControl), null, propertyChanged: OnPageChanged);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselViewControl), 0, BindingMode.TwoWay, propertyChanged: OnPageChanged);

        public static readonly BindableProperty ShowIndicatorsProperty =
            BindableProperty.Create(nameof(ShowIndicators), typeof(bool), typeof(CarouselViewControl), false);

        public static readonly BindableProperty IndicatorsTintColorProperty =
            BindableProperty.Create(nameof(IndicatorsTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);

        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty =
            BindableProperty.Create(nameof(CurrentPageIndicatorTintColor), typeof(Color), typeof(CarouselViewControl), Color.Default);

        public CarouselViewControl()
        {
            var swipeLeft = new SwipeGestureRecognizer { Direction = SwipeDirection.Left };
            swipeLeft.Swiped += (s, e) => { if (ItemsSource != null && Position < ItemsSource.Count - 1) Position += 1; };
            var swipeRight = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipeRight.Swiped += (s, e) => { if (Position > 0) Position -= 1; };
            GestureRecognizers.Add(swipeLeft);
            GestureRecognizers.Add(swipeRight);
        }

        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public int Position
        {
            get { return (int)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        public bool ShowIndicators
        {
            get { return (bool)GetValue(ShowIndicatorsProperty); }
            set { SetValue(ShowIndicatorsProperty, value); }
        }

        public Color IndicatorsTintColor
        {
            get { return (Color)GetValue(IndicatorsTintColorProperty); }
            set { SetValue(IndicatorsTintColorProperty, value); }
        }

        public Color CurrentPageIndicatorTintColor
        {
            get { return (Color)GetValue(CurrentPageIndicatorTintColorProperty); }
            set { SetValue(CurrentPageIndicatorTintColorProperty, value); }
        }

        private static void OnPageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var carousel = (CarouselViewControl)bindable;
            if (carousel.ItemsSource != null && carousel.Position >= 0 && carousel.Position < carousel.ItemsSource.Count)
            {
                // Each item must be a DataTemplate, or this cast throws; the package also takes
                // other items and shows them through an ItemTemplate, which this stub lacks.
                carousel.Content = (View)((DataTemplate)carousel.ItemsSource[carousel.Position]).CreateContent();
            }
        }
    }
}
