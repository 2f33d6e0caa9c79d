/*
 * Builds a platform-specific header bar as a two-row grid. On iPhone it only adds rows and has no
 * label or button. On Android it adds a centered bold title label, a back button that pops the
 * current page, and rows sized in proportion to the display height. SetHeaderText changes the
 * title only where a label exists.
 */
using System;

using Xamarin.Forms;
using galsarex.Core;
namespace galsarex {

    class NavigationBar : Grid {

        /// <summary>
        /// Stays null unless the Android layout is built.
        /// </summary>
        private Label         headerLabel;

        public NavigationBar() {
            Setup();
        }

        /// <summary>
        /// On iPhone there is no label, so the text is dropped without an error.
        /// </summary>
        public void SetHeaderText(string headerText) {
            if(headerLabel != null)
                headerLabel.Text = headerText;
        }

        /// <summary>
        /// The two checks are independent; if neither platform matches, the grid gets no rows and
        /// no children.
        /// </summary>
        private void Setup() {
            if(Phone.Instance.IsIPhone()) {
                SetupIOS();
            }
            if(Phone.Instance.IsAndroid()) {
                SetupAndroid();
            }
        }

        private void SetupIOS() {
            RowSpacing                                              = 0;
            // Star heights of 0 and 1 give the first row no space and all of it to the second.
            RowDefinitions.Add(new RowDefinition {
                Height                                                      = new GridLength(0, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition {
                Height                                                      = new GridLength(1, GridUnitType.Star)
            });
        }

        private void SetupAndroid() {
            RowSpacing                                              = 0;
            // Neither this label nor the back button is given a row, so both sit in row 0, the
            // header row.
            headerLabel                                             = new DaltavioLabelMedium {
                HorizontalOptions                                           = LayoutOptions.Center,
                VerticalOptions                                             = LayoutOptions.Center,
                TextColor                                                   = Color.Black,
                FontAttributes                                              = FontAttributes.Bold,
                InputTransparent = true
            };
            Children.Add(headerLabel);

            // The 35 by 35 container around the 25 by 25 arrow is what receives taps, because the
            // arrow image is input transparent.
            ContentView                                             backbutton              = new ContentView {
                HorizontalOptions                                           = LayoutOptions.Start,
                VerticalOptions                                             = LayoutOptions.Center,
                Margin                                                      = new Thickness(15, 0, 0, 0),
                HeightRequest                                               = 35,
                WidthRequest                                                = 35
            };

            Image                                                   backButtonImage         = new Image {
                Source                                                      = "Other/other_material_arrow_left.png",
                HorizontalOptions                                           = LayoutOptions.Center,
                VerticalOptions                                             = LayoutOptions.Center,
                WidthRequest = 25,
                HeightRequest = 25,
                InputTransparent = true
            };
            backbutton.Content                                      = backButtonImage;
            TapGestureRecognizer                                    tap                     = new TapGestureRecognizer {
            };
            tap.Tapped                                                  += (object sender, EventArgs e) => {
                OnBackButtonClicked();
            };
            backbutton.GestureRecognizers.Add(tap);
            Children.Add(backbutton);

            // Star heights share the space by ratio: with a display height of 800, the first row
            // gets 45/800 of the grid and the second gets 755/800.
            float height = 45;
            float displayHeight = Phone.Instance.Height;
            RowDefinitions.Add(new RowDefinition {
                Height                                                      = new GridLength(height, GridUnitType.Star)
            });
            RowDefinitions.Add(new RowDefinition {
                Height                                                      = new GridLength(displayHeight - height, GridUnitType.Star)
            });
        }

        /// <summary>
        /// The pop runs on the main thread because it changes the page stack.
        /// </summary>
        private void OnBackButtonClicked() {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => {
                PageManager.Instance().PopFromCurrentPage();
            });
        }
    }
}
