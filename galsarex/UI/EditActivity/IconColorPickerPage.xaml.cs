/*
 * Color picker page that lays out a no-color image followed by twelve fixed swatches, in rows
 * sized to the phone width and centered by equal side margins. Each choice gets a tap handler that
 * passes its hex string, or null for the no-color image, to the EditActivityView given to the
 * constructor. The handler then switches to the master page.
 */
using System;
using galsarex.Core;
using galsarex.translation;
using galsarex.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.EditActivity
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconColorPickerPage : ContentPage
    {
        EditActivityView editActivityView;

        /// <summary>
        /// Slot width per choice: a 70-unit swatch plus a 5-unit margin on each side.
        /// </summary>
        private int colorWidth = 80;

        public IconColorPickerPage(EditActivityView editActivityView)
        {
            this.editActivityView = editActivityView;
            InitializeComponent();
            Title = AppResource.Phone_EditActivity_ChooseColor;
            ColorPickerNavigationBar.SetHeaderText(Title);

            string[] colors = new string[]{ 
                "#FFFFFF", 
                "#E6B073", 
                "#CE696A", 
                "#A26A8B", 
                "#EFD283", 
                "#7DBEA0", 
                "#54846A", 
                "#69A5C2", 
                "#434B75", 
                "#ABB1CF", 
                "#E1C7D1", 
                "#616161" };

            SetupUI(colors);

        }

        private void SetupUI(string[] colors)
        {
           int colorsPerHorizontalStack = CalculateColorsPerHorizontalStack();

            // The width left over after whole slots is split into equal side margins. For a width
            // of 375, 4 slots fit, 375 - 320 = 55 is left, and each side gets 27.5.
            float width = Phone.Instance.Width - colorsPerHorizontalStack * colorWidth;
            float margin = width/2;

            StackLayout hStack = new StackLayout { HorizontalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Spacing = 0, Margin = new Thickness(margin, 10, margin, 0) };
            ColorsVerticalStackLayout.Children.Add(hStack);

            // Starts at 1 because the no-color image already fills the first slot of the first
            // row.
            int count = 1;

            int colorBorderSize = 5;
            double colorSize = colorWidth - colorBorderSize * 2;

            Image transparent = new Image{ WidthRequest = colorSize, HeightRequest = colorSize, Margin = colorBorderSize, Source = "Other/other_transparent_icon_circle.png" };
            // Passes null as the color for the no-color image.
            AddListener(transparent, null);
            hStack.Children.Add(transparent);

            foreach (string color in colors)
            {
                // A count that the previous swatch reset to 0 starts a new row; later rows have no
                // top margin.
                if (count == 0)
                {
                    hStack = new StackLayout { HorizontalOptions = LayoutOptions.Start, Orientation = StackOrientation.Horizontal, Spacing = 0, Margin = new Thickness(margin, 0, margin, 0) };
                    ColorsVerticalStackLayout.Children.Add(hStack);
                }

                // White sits on a light gray circle with a 1-unit inset, leaving a thin gray ring
                // around it. The tap handler is attached to the inner white box.
                if (color == "#FFFFFF")
                {
                    Grid whiteColorContainer = new Grid { WidthRequest = colorSize, HeightRequest = colorSize, Margin = colorBorderSize, Padding = 0d };

                    BoxView colorBoxBackground = new BoxView { WidthRequest = colorSize, HeightRequest = colorSize, CornerRadius = colorSize / 2, Color = Color.LightGray, Margin = 0 };
                    whiteColorContainer.Children.Add(colorBoxBackground);

                    BoxView colorBox = new BoxView { WidthRequest = colorSize, HeightRequest = colorSize, CornerRadius = colorSize / 2, Color = Color.FromHex(color), Margin = 1 };
                    whiteColorContainer.Children.Add(colorBox);

                    AddListener(colorBox, color);
                    hStack.Children.Add(whiteColorContainer);
                }
                else
                {
                    BoxView colorBox = new BoxView { WidthRequest = colorSize, HeightRequest = colorSize, CornerRadius = colorSize / 2, Color = Color.FromHex(color), Margin = colorBorderSize };

                    hStack.Children.Add(colorBox);
                    AddListener(colorBox, color);
                }

               
                count++;

                // With 4 choices per row, the 13 choices fall into rows of 4, 4, 4 and 1.
                if(count == colorsPerHorizontalStack)
                {
                    count = 0;
                }
            }
        }

        private int CalculateColorsPerHorizontalStack()
        {
            float width = Phone.Instance.Width;
            // Floor of the phone width divided by 80; a width of 375 gives 4.
            return (int)Math.Floor(width/colorWidth);
        }

     

        private void AddListener(View view, string color)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += (s, e) => {                            
                editActivityView.OnColorPicked(color);
                PageManager.Instance().SwitchToMasterPage(false);
            };

            view.GestureRecognizers.Add(tapGestureRecognizer);

        }
    }
}
