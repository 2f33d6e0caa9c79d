/*
 * Runs a six-page onboarding carousel with code-built buttons laid over it, and changes those
 * buttons as the carousel moves. Setup loads the XAML, fills the carousel and subscribes to its
 * PropertyChanged, then builds a next button and a hidden final button stacked in one grid, with a
 * hidden URL button above them. Each position change passes through OnPropertyChanged into
 * OnNewPosition, which fades the URL and final buttons in or out and swaps the next-button text.
 * Tapping the grid advances the carousel or, on the last page, leaves it; the URL button opens the
 * web portal page only after a parental gate passes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CarouselView.FormsPlugin.Abstractions;
using galsarex.translation;

namespace galsarex.UI.Onboarding
{
    public partial class OnboardingPage : ContentPage
    {
        /// <summary>
        /// Built in SetupButtons rather than XAML, so they stay null until it has run; the show,
        /// hide and text helpers check for that.
        /// </summary>
        Grid nextButtonGrid;
        Frame nextButtonFrame;
        Frame urlButtonFrame;
        Frame finalButtonFrame;
        DaltavioLabelSemibold nextButtonLabel;

        /// <summary>
        /// Last carousel position handled; it starts at 0, so the first page never goes through
        /// OnNewPosition and relies on the texts and visibility set when the buttons are built.
        /// </summary>
        int currentPosition;

        public OnboardingPage()
        {
            Setup();  
        }

        void Setup()
        {
            // Must run first, because the carousel and OnboardingRelativeLayout come from XAML and
            // both setup steps use them.
            InitializeComponent();
  
            SetupCarouselOnboardingControl();
            SetupButtons();           
        }

        void SetupCarouselOnboardingControl()
        {
            Console.WriteLine("CarouselIntroPage - Setup carousel view");
            CarouselOnboardingControl.ShowIndicators = true;
            CarouselOnboardingControl.IndicatorsTintColor = Color.FromHex("EDEDED");
            CarouselOnboardingControl.CurrentPageIndicatorTintColor = Color.FromHex("428DFF");
            // Six templates, so valid positions are 0 to 5; OnNewPosition and OnNextButtonTapped
            // treat 5 as the last page.
            CarouselOnboardingControl.ItemsSource = new List<DataTemplate>
            {
                new DataTemplate(() =>
                {
                    return new OnboardingView("Onboarding/onboarding_1.png", AppResource.Phone_Onboarding_1_Header, AppResource.Phone_Onboarding_1_Content);
                }),
                new DataTemplate(() =>
                {
                    return new OnboardingView("Onboarding/onboarding_2.png", AppResource.Phone_Onboarding_2_Header, AppResource.Phone_Onboarding_2_Content);
                }),
                new DataTemplate(() =>
                {
                    return new OnboardingView("Onboarding/onboarding_3.png", AppResource.Phone_Onboarding_3_Header, AppResource.Phone_Onboarding_3_Content);
                }),
                new DataTemplate(() =>
                {
                    return new OnboardingView("Onboarding/onboarding_4.png", AppResource.Phone_Onboarding_4_Header, AppResource.Phone_Onboarding_4_Content);
                }),
                new DataTemplate(() =>
                {
                    return new OnboardingView("Onboarding/onboarding_5.png", AppResource.Phone_Onboarding_5_Header, AppResource.Phone_Onboarding_5_Content);
                }),
                new DataTemplate(() =>
                {
                    // The last page is the only one given a reference to this page, and
                    // HideOnboardingPage is public.
                    return new OnboardingLastView(this);
                })
            };

            // PropertyChanged fires for every carousel property, not only Position;
            // OnPropertyChanged filters by comparing positions.
            CarouselOnboardingControl.PropertyChanged += OnPropertyChanged;

        }

        void SetupButtons()
        {
            // Size is read once from the main page at setup time; the layout constraints below
            // return values captured from it and ignore the parent, so later size changes do not
            // move the buttons.
            double screenWidth = Application.Current.MainPage.Width;
            double screenHeight = Application.Current.MainPage.Height;
            Console.WriteLine("Total width and height is " + screenWidth + "   " + screenHeight);

            double buttonWidth = 280;
            double buttonHeight = 50;

            // Keeps at least 10 units on each side: on a 290-wide screen 300 >= 290, so the width
            // becomes 270; on a 320-wide screen it stays 280.
            if (buttonWidth + 20 >= screenWidth)
            {
                buttonWidth = screenWidth - 20;
            }

            double buttonBottomOffset = 35;
            double buttonsSpacing = 20;

            // Centers the buttons and places the bottom button's top 85 units above the screen
            // bottom; for 320 x 640 with width 280, xStart is 20 and yStart is 555.
            double xStart = (screenWidth - buttonWidth) / 2;
            double yStart = screenHeight - buttonBottomOffset - buttonHeight;

            // <!-- ** Next button ** -->
            nextButtonLabel = new DaltavioLabelSemibold
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.White,
                Text = AppResource.Phone_Onboarding_1_Button,
            };

            // Attached to the grid rather than the next frame, so one recognizer covers the area
            // of both the next and final buttons.
            var nextButtonTapped = new TapGestureRecognizer();
            nextButtonTapped.Tapped += (sender, e) => OnNextButtonTapped(sender, e);

            nextButtonFrame = new Frame
            {
                BackgroundColor = Color.FromHex("428DFF"),
                HasShadow = false,
                Padding = 0,
                WidthRequest = buttonWidth,
                HeightRequest = buttonHeight,
                CornerRadius = (float)buttonHeight / 2,
                BorderColor = Color.FromHex("428DFF"),
                Content = nextButtonLabel,
            };

            // <!-- ** URL button - hidden first ** -->
            DaltavioLabelMedium urlButtonLabel = new DaltavioLabelMedium
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("428DFF"),
                Text = "portal.example",
            };

            // An outer frame filled with #428DFF holds a white inner frame inset by a 1-unit
            // margin, which leaves a thin colored outline; the inner frame is input-transparent so
            // taps reach the recognizer on the outer frame. It starts hidden at opacity 0 so
            // ShowUrlButtonFrame can fade it in.
            urlButtonFrame = new Frame
            {
                BackgroundColor = Color.FromHex("428DFF"),
                HasShadow = false,
                Padding = 0,
                BorderColor = Color.FromHex("428DFF"),
                WidthRequest = buttonWidth,
                HeightRequest = buttonHeight,
                CornerRadius = (float)buttonHeight / 2,
                IsVisible = false,
                Opacity = 0,
                Content = new Frame
                {
                    BackgroundColor = Color.White,
                    HasShadow = false,
                    Padding = 0,
                    BorderColor = Color.FromHex("428DFF"),
                    Margin = 1,
                    WidthRequest = buttonWidth - 2,
                    HeightRequest = buttonHeight - 2,
                    CornerRadius = (float)(buttonHeight - 2) / 2,
                    Content = urlButtonLabel,
                    InputTransparent = true,
                }
            };

            // OnUrlButtonTapped returns a Task that this lambda discards, so the tap handler does
            // not wait for the gate.
            var urlButtonTapped = new TapGestureRecognizer();
            urlButtonTapped.Tapped += (sender, e) => OnUrlButtonTapped(sender, e);
            urlButtonFrame.GestureRecognizers.Add(urlButtonTapped);

            // <!-- ** FINAL button - hidden first ** -->
            DaltavioLabelSemibold finalButtonLabel = new DaltavioLabelSemibold
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.FromHex("428DFF"),
                Text = AppResource.Phone_Onboarding_6_Button,
            };

            // Sized and inset like the URL button's inner frame so the two look alike; it starts
            // hidden and transparent and is faded in only on the last page.
            finalButtonFrame = new Frame
            {
                BackgroundColor = Color.White,
                HasShadow = false,
                Padding = 0,
                Margin = 1,
                BorderColor = Color.FromHex("428DFF"),
                Opacity = 0,
                WidthRequest = buttonWidth - 2,
                HeightRequest = buttonHeight - 2,
                CornerRadius = (float)(buttonHeight - 2) / 2,
                IsVisible = false,
                Content = finalButtonLabel,
            };

            // BUTTON GRID CONTAINING NEXT BUTTON AND FINAL BUTTON
            nextButtonGrid = new Grid();
            // The final frame is added after the next frame, so it is drawn on top and covers it
            // once shown.
            nextButtonGrid.Children.Add(nextButtonFrame);
            nextButtonGrid.Children.Add(finalButtonFrame);
            nextButtonGrid.GestureRecognizers.Add(nextButtonTapped);

            // ADD TO RELATIVE LAYOUT

            OnboardingRelativeLayout.Children.Add(nextButtonGrid,
                Constraint.RelativeToParent((parent) =>
                {
                    return xStart;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return yStart;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return buttonWidth;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return buttonHeight;
                })
            );

            OnboardingRelativeLayout.Children.Add(urlButtonFrame,
                Constraint.RelativeToParent((parent) =>
                {
                    return xStart;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    // Sits one button height plus 20 units of spacing above the grid; with yStart
                    // 555 the URL button's top is at 485.
                    return yStart - buttonHeight - buttonsSpacing;
                }),
                Constraint.RelativeToParent((parent) =>
                {
                    return buttonWidth;
                }), 
                Constraint.RelativeToParent((parent) =>
                {
                    return buttonHeight;
                })
            );
        }

        /// <summary>
        /// Before the last page, this advances the carousel one position, which raises
        /// PropertyChanged and so runs OnNewPosition; at position 5 it leaves the page instead.
        /// </summary>
        void OnNextButtonTapped(object sender, EventArgs args)
        {
            Console.WriteLine("OnboardingPage - On next Button Tapped");
            // Final button tapped and view are hidden
            if (CarouselOnboardingControl.Position == 5)
            {
                HideOnboardingPage();
                return;
            }

            // If not on last screen, go to next
            CarouselOnboardingControl.Position += 1;
        }

        void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Console.WriteLine("CarouselIntroPage - On property changed " + CarouselOnboardingControl.Position);

            int position = CarouselOnboardingControl.Position;
            // Runs the button transitions only once per actual position change, whichever property
            // raised the event.
            if (currentPosition != position)
            {
                currentPosition = position;
                OnNewPosition();
            }
        }

        /// <summary>
        /// Each branch sets the buttons for one page. Only index 3 shows the URL button and only
        /// the last page shows the final button; at 5 the next label is not updated, so it keeps
        /// its earlier text under the final button.
        /// </summary>
        void OnNewPosition()
        {
            // ONBOARDING 1
            if (currentPosition == 0)
            {
                HideUrlButtonFrame();
                HideFinalButtonFrame();
                UpdateNextButtonText(AppResource.Phone_Onboarding_1_Button);
            }

            // ONBOARDING 2
            if (currentPosition == 1)
            {
                HideUrlButtonFrame();
                HideFinalButtonFrame();
                UpdateNextButtonText(AppResource.Phone_Onboarding_2_Button);
            }

            // ONBOARDING 3
            if (currentPosition == 2)
            {
                HideUrlButtonFrame();
                HideFinalButtonFrame();
                UpdateNextButtonText(AppResource.Phone_Onboarding_3_Button);
            }

            // ONBOARDING 4
            if (currentPosition == 3)
            {
                ShowUrlButtonFrame();
                UpdateNextButtonText(AppResource.Phone_Onboarding_4_Button);
                HideFinalButtonFrame();
            }

            // ONBOARDING 5
            if (currentPosition == 4)
            {
                HideUrlButtonFrame();
                HideFinalButtonFrame();
                UpdateNextButtonText(AppResource.Phone_Onboarding_5_Button);
            }

            // ONBOARDING 6
            if (currentPosition == 5)
            {
                HideUrlButtonFrame();
                ShowFinalButtonFrame();
            }
        }

        /// <summary>
        /// Fades the label out over 125 ms, swaps the text and colors, then fades it back in. The
        /// position is read after the fade-out, so the colors follow the position at that moment: a
        /// white frame with #428DFF text at 5, otherwise the reverse.
        /// </summary>
        void UpdateNextButtonText(string content)
        {
            // Position changes can arrive before SetupButtons has built these fields.
            if (nextButtonLabel == null || nextButtonFrame == null)
                return;

            // The animation runs on the main thread and this method returns before it finishes, so
            // quick position changes can start overlapping fades.
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Text fade out
                await nextButtonLabel.FadeTo(0, 125, Easing.CubicInOut);

                // Change Text
                nextButtonLabel.Text = content;

                // If last entry then this must be a Button
                if (currentPosition == 5)
                {
                    nextButtonFrame.BackgroundColor = Color.White;
                    nextButtonLabel.TextColor = Color.FromHex("428DFF");
                }
                else
                {
                    nextButtonFrame.BackgroundColor = Color.FromHex("428DFF");
                    nextButtonLabel.TextColor = Color.White;
                }

                // Text fade in
                await nextButtonLabel.FadeTo(1, 125, Easing.CubicInOut);
            });
        }

        /// <summary>
        /// The IsVisible guard skips frames already hidden; the frame stays visible during the 250
        /// ms fade and is hidden only after it ends.
        /// </summary>
        void HideUrlButtonFrame()
        {
            if (urlButtonFrame == null || !urlButtonFrame.IsVisible)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Fade out view
                await urlButtonFrame.FadeTo(0, 250, Easing.CubicInOut);

                // Hide view
                urlButtonFrame.IsVisible = false;
            });
        }

        /// <summary>
        /// IsVisible is set before the fade-in, because an invisible view would not show while its
        /// opacity rises from 0.
        /// </summary>
        void ShowUrlButtonFrame()
        {
            if (urlButtonFrame == null || urlButtonFrame.IsVisible)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Show view
                urlButtonFrame.IsVisible = true;

                // Fade in view
                await urlButtonFrame.FadeTo(1, 250, Easing.CubicInOut);
            });
        }

        void HideFinalButtonFrame()
        {
            if (finalButtonFrame == null || !finalButtonFrame.IsVisible)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Fade out view
                await finalButtonFrame.FadeTo(0, 250, Easing.CubicInOut);

                // Hide view
                finalButtonFrame.IsVisible = false;
            });
        }

        void ShowFinalButtonFrame()
        {
            if (finalButtonFrame == null || finalButtonFrame.IsVisible)
                return;

            Device.BeginInvokeOnMainThread(async () =>
            {
                // Show view
                finalButtonFrame.IsVisible = true;

                // Fade in view
                await finalButtonFrame.FadeTo(1, 250, Easing.CubicInOut);
            });
        }

        /// <summary>
        /// Opens the web portal page only when the parental gate returns true; otherwise the tap
        /// has no further effect.
        /// </summary>
        async Task OnUrlButtonTapped(object sender, EventArgs args)
        {
            Console.WriteLine("OnboardingPage - On URL Button Tapped");

            bool success = await Tools.ParentalGate.LaunchParentalGate(this);

            if (success)
                Core.PageManager.Instance().SwitchToWebPagePortal();
        }

        /// <summary>
        /// Pops this page through PageManager; OnNextButtonTapped calls it on the last page, and
        /// being public it is open to other callers.
        /// </summary>
        public void HideOnboardingPage()
        {
            Console.WriteLine("OnboardingPage - On Hide OnboardingPage called");
            Core.PageManager.Instance().PopFromCurrentPage();
        }
    }
}
