/*
 * Intro screen with a four-page walkthrough carousel, four dot images that track the current page,
 * a login link placed over the layout, and a try-for-free action. The try-for-free handler first
 * checks for a locally saved subscription email and then queries the store's purchase history. It
 * shows an alert and stops at the first check that blocks, and moves to the first signup page only
 * when neither does. Navigation goes through PageManager, and the page drops its content when it
 * disappears.
 */
using CarouselView.FormsPlugin.Abstractions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using galsarex.Billing;
using galsarex.Core;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Carousel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselIntroPage : ContentPage
    {
        /// <summary>
        /// Shared image sources for the active and inactive dots. OnPropertyChanged reassigns them
        /// to all four indicators on each change.
        /// </summary>
        ImageSource filled = ImageSource.FromFile("ButtonIcons/button_green_circle.png");
        ImageSource empty = ImageSource.FromFile("ButtonIcons/button_lightgrey_circle.png");

        public CarouselIntroPage()
        {
            Setup();

        }

        private void Setup()
        {
            InitializeComponent();
            SetupCarouselView(); 
            SetupLoginButton();
        }

        private void SetupCarouselView()
        {
            Console.WriteLine("CarouselIntroPage - Setup carousel view");

            ButtonCarouselTryForFree.Text = AppResource.Phone_Carousel_TryAMonthForFree;

            // Each DataTemplate builds one CarouselItemView. The list order is the page order that
            // Position 0 to 3 refers to.
            CarouselIntroControl.ItemsSource = new List<DataTemplate>()
            {
                            new DataTemplate(() => { return new CarouselItemView("Walkthrough/walkthrough_1.png", AppResource.Phone_CarouselOne_Header, AppResource.Phone_CarouselOne_Description); }),       
                            new DataTemplate(() => { return new CarouselItemView("Walkthrough/walkthrough_2.png", AppResource.Phone_CarouselTwo_Header, AppResource.Phone_CarouselTwo_Description); }),       
                            new DataTemplate(() => {return new CarouselItemView("Walkthrough/walkthrough_3.png", AppResource.Phone_CarouselThree_Header, AppResource.Phone_CarouselThree_Description);}),       
                            new DataTemplate(() => {return new CarouselItemView("Walkthrough/walkthrough_4.png", AppResource.Phone_CarouselFour_Header, AppResource.Phone_CarouselFour_Description);}),       
            };

            // Fires for every property change of the carousel, not only Position; the handler
            // simply redraws the dots from the current Position each time.
            CarouselIntroControl.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            Console.WriteLine("CarouselIntroPage - On property changed " + CarouselIntroControl.Position);

            // Read before dispatching, so the main-thread update uses the position as it was when
            // the event fired.
            int position = CarouselIntroControl.Position;

            Device.BeginInvokeOnMainThread(() =>
             {
                 // Exactly one of positions 0 to 3 fills its own dot and empties the rest. Any
                 // other position leaves the dots unchanged.
                 if (position == 0)
                 {
                     Indicator_1.Source = filled;
                     Indicator_2.Source = empty;
                     Indicator_3.Source = empty;
                     Indicator_4.Source = empty;
                 }

                 if (position == 1)
                 {
                     Indicator_1.Source = empty;
                     Indicator_2.Source = filled;
                     Indicator_3.Source = empty;
                     Indicator_4.Source = empty;
                 }


                 if (position == 2)
                 {
                     Indicator_1.Source = empty;
                     Indicator_2.Source = empty;
                     Indicator_3.Source = filled;
                     Indicator_4.Source = empty;
                 }

                 if (position == 3)
                 {
                     Indicator_1.Source = empty;
                     Indicator_2.Source = empty;
                     Indicator_3.Source = empty;
                     Indicator_4.Source = filled;
                 }
             });
        }

        private void SetupLoginButton()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();

            tapGestureRecognizer.Tapped += (s, e) => {                            
                OnLoginPressed(s, e);
            };

            // The login label is built in code and placed over the layout with proportional
            // constraints, then made tappable through the recognizer above.
            DaltavioLabelMedium loginLabel = new DaltavioLabelMedium();
            loginLabel.FontSize = 16;
            loginLabel.VerticalTextAlignment = TextAlignment.Center;
            loginLabel.HorizontalTextAlignment = TextAlignment.Center;
            loginLabel.VerticalOptions = LayoutOptions.Fill;
            loginLabel.HorizontalOptions = LayoutOptions.Fill;

            loginLabel.TextColor = Color.FromHex("428DFF");
            loginLabel.Text = AppResource.General_Login;

            loginLabel.GestureRecognizers.Add(tapGestureRecognizer);

            // The constraints are x, y, width and height, and the height follows the parent's
            // width rather than its height. For a 400 by 800 parent this gives x 296, y 32, width
            // 80 and height 40.
            CarouselIntroRelativeLayout.Children.Add(loginLabel,
                                Constraint.RelativeToParent((parent) =>
                                {
                                    return parent.Width * .74;
                                }),

                                Constraint.RelativeToParent((parent) =>
                                {
                                    return parent.Height * .04;
                                }),

                                Constraint.RelativeToParent((parent) =>
                                {
                                    return parent.Width * .20;
                                }),
                                 Constraint.RelativeToParent((parent) =>
                                 {
                                     return parent.Width * .10;
                                 })
                                 );
                                   
        }

        private void OnLoginPressed(object sender, EventArgs args)
        {           
            Console.WriteLine("IntroCarousel - Login Button Pressed");
            PageManager.Instance().SwitchToLoginPage(true);
            
        }

        private async void OnTryForFreeButtonClicked(object sender, EventArgs args)
        {
            Console.WriteLine("IntroCarousel - Try for free Button Pressed");

            // A non-null saved subscription email ends the flow with an alert naming that email;
            // the store is not queried in that case.
            String previousPurchaseEmail = InAppPurchaseManager.Instance().LoadSubscriptionEmail();

            if (previousPurchaseEmail != null)
            {
                string content = "";

                // On a device that is neither iPhone nor Android, content stays empty and the
                // alert shows no body text; the same holds for the history alert below.
                if (Phone.Instance.IsIPhone())
                {
                    content = AppResource.Phone_PreviousPurchasesWithEmail_Content_IOS;
                }

                if (Phone.Instance.IsAndroid())
                {
                    content = AppResource.Phone_PreviousPurchasesWithEmail_Content_Android;
                }

                string head = AppResource.Phone_PreviousPurchases_Header;
                string cancel = AppResource.General_Cancel;

                // Every occurrence of the text key in the translated string is replaced with the
                // email.
                content = content.Replace("key", previousPurchaseEmail);
                await Application.Current.MainPage.DisplayAlert(head, content, cancel);

                return;
            }

            // The spinner stands in for the button text while the store query is awaited.
            ActivateLoadingIndicators();

            InAppPurchaseManager.PurchaseHistoryStatus previousPurchases = await InAppPurchaseManager.Instance().HasPreviousPurchases();

            DisableLoadingIndicators();

            // This alert appears when the store has previous purchases, so only NoHistory falls
            // through to signup.
            if (previousPurchases == InAppPurchaseManager.PurchaseHistoryStatus.HasHistory)
            {
                string content = "";

                if (Phone.Instance.IsAndroid())
                {
                    content = AppResource.Phone_PreviousPurchases_Content_Android;
                }

                if (Phone.Instance.IsIPhone())
                {
                    content = AppResource.Phone_PreviousPurchases_Content_IOS;
                }


                string head = AppResource.Phone_PreviousPurchases_Header;
                string cancel = AppResource.General_Cancel;

                await Application.Current.MainPage.DisplayAlert(head, content, cancel);

                return;
            }

            // A failed store connection gets its own alert and also stops short of signup.
            if (previousPurchases == InAppPurchaseManager.PurchaseHistoryStatus.CannotConnect)
            {
                string head = AppResource.Phone_FailedItunesConnet_Header;
                string content = AppResource.Phone_FailedItunesConnet_Content;
                string cancel = AppResource.General_Cancel;

                await Application.Current.MainPage.DisplayAlert(head, content, cancel);

                return;
            }

            // Reached for any status other than HasHistory and CannotConnect.
            PageManager.Instance().SwitchToSignupStepOnePage();
        
        }

        private void ActivateLoadingIndicators()
        {
            // Clears the button text so the spinner shows in its place; DisableLoadingIndicators
            // restores the translated text.
            Device.BeginInvokeOnMainThread(() =>
            {
                ButtonCarouselTryForFree.Text = "";
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
            });
        }

        private void DisableLoadingIndicators()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ButtonCarouselTryForFree.Text = AppResource.Phone_Carousel_TryAMonthForFree;
                LoadingIndicator.IsVisible = false;
                LoadingIndicator.IsRunning = false;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Drops the view tree once the page leaves the screen. The content is built only by
            // Setup, which runs in the constructor.
            this.Content = null;
        }
    }
}
