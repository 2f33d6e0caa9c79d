/*
 * Final signup step, which offers a one-month trial subscription. The page is reached through
 * Instance(mail), which reuses one static page and passes the subscription mail to it and to the
 * purchase manager. The purchase button checks the mail, passes a parental gate, and shows a
 * loading indicator while the purchase runs. On success it prefills the login page, switches to
 * it, and backs up the subscription to the backend. Layout sizes come from Phone.Instance.Height,
 * and the background image and terms wording depend on whether the device is an iPhone or Android.
 */
using System;
using System.Linq;
using galsarex.Billing;
using galsarex.Core;
using galsarex.Tools;
using galsarex.UI.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Signup
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class SignupStepThreePage : ContentPage
    {
        /// <summary>
        /// Only Instance sets this. A page built directly through the constructor keeps null here,
        /// so its purchase button aborts.
        /// </summary>
        string subscriptionMail;

        /// <summary>
        /// Built once and shared, so labels, background image and back button are set up only on
        /// the first call.
        /// </summary>
        private static SignupStepThreePage instance;

        internal SignupStepThreePage()
        {
            InitializeComponent();
            SetupLabels();
            ZoomImageAccordingly();

            SetupBackButton();
        }

        /// <summary>
        /// Every call overwrites the mail on the shared page and saves it with the purchase
        /// manager, even on reuse. This happens before any purchase is attempted.
        /// </summary>
        public static SignupStepThreePage Instance (string subscriptionMail)
        {
            if (instance == null)
            {
                instance = new SignupStepThreePage();
            }

            instance.subscriptionMail = subscriptionMail;

            InAppPurchaseManager.Instance().SaveSubscriptionEmail(subscriptionMail);
            InAppPurchaseManager.Instance().SaveSubscriptionInfoMissedByBackend();

            return instance;
        }

        private void SetupLabels ()
        {
            float height = Phone.Instance.Height;

            // A height below 10 falls back to fixed sizes, a 200 spacer and a 35 top margin.
            // Otherwise sizes scale with height: for example, height 800 gives a 160 spacer and a
            // top margin of 40.
            if (height < 10)
            {
                BottomSpacingContentView.HeightRequest = 200;
                HeaderLabel.Margin = new Thickness(0, 35, 0, 10);
            }
            else
            {
                BottomSpacingContentView.HeightRequest = 0.2 * height;
                HeaderLabel.Margin = new Thickness(0, height * 0.05, 0, 10);
            }

            HeaderLabel.Text = translation.AppResource.Phone_Signup_StepThree_Header;
            HeaderTwoLabel.Text = translation.AppResource.Phone_Signup_StepThree_HeaderTwo;

            DaltavioContentOneLabel.Text = translation.AppResource.Phone_Signup_StepThree_ContentOne;
            DaltavioContentTwoLabel.Text = translation.AppResource.Phone_Signup_StepThree_ContentTwo;
            DaltavioContentThreeLabel.Text = translation.AppResource.Phone_Signup_StepThree_ContentThree;
            DaltavioContentFourLabel.Text = translation.AppResource.Phone_Signup_StepThree_ContentFour;

            ButtonOneMonthHeaderLabel.Text = translation.AppResource.Phone_Signup_StepThree_ButtonHeader;
            ButtonOneMonthFooterLabel.Text = translation.AppResource.Phone_Signup_StepThree_ButtonFooter;

            // The two platform checks are independent. On a device that is neither, the warning
            // label keeps its XAML text.
            if (Phone.Instance.IsIPhone())
            {
                TermsAndConditionsWarningLabel.Text = translation.AppResource.Phone_Signup_StepThree_TermsCondWarning_IOS;
            } if (Phone.Instance.IsAndroid())
            {
                TermsAndConditionsWarningLabel.Text = translation.AppResource.Phone_Signup_StepThree_TermsCondWarning_Android;
            }            
 
            TermsLabel.Text = translation.AppResource.Phone_Signup_StepThree_Terms;
            PrivacyLabel.Text = translation.AppResource.Phone_Signup_StepThree_Privacy;
        }

        private void ZoomImageAccordingly ()
        {
            // Only one of the two background images is made visible for each platform. On other
            // device types both keep their XAML visibility.
            if (Phone.Instance.IsIPhone())
            {
                BackgroundImageAndroid.IsVisible = false;
                BackgroundImageIOS.IsVisible = true;

                BackgroundImageIOS.Circular = false;
                BackgroundImageIOS.SetZoomed(1, 1);
            }

            if (Phone.Instance.IsAndroid())
            {
                BackgroundImageIOS.IsVisible = false;

                BackgroundImageAndroid.Circular = false;
                BackgroundImageAndroid.Resize = true;
                BackgroundImageAndroid.IsVisible = true;

                BackgroundImageAndroid.VerticalOptions = LayoutOptions.StartAndExpand;
                BackgroundImageAndroid.HorizontalOptions = LayoutOptions.StartAndExpand;
                BackgroundImageAndroid.BackgroundColor = Color.Red;

                BackgroundImageAndroid.Source = "other_tableBackground.png";
            }
        }

        private async void OnOneMonthTrialButtonClicked (object sender, EventArgs args)
        {
            InAppPurchaseManagerIOS.SaveSubscriptionEmail(subscriptionMail); // nice to have, might not be necessary

            // An empty id is returned on devices that are neither iPhone nor Android.
            string productId = GetSubscriptionOneMonthId();

            // A null or empty mail stops here silently, before the parental gate or any purchase
            // call, and nothing is shown to the user.
            if (subscriptionMail == null || subscriptionMail.Equals(""))
            {
                Console.WriteLine("SignupStepThreePage - Aborting purchase due to invalid mail");
                return;
            }

            //
            // Launch parental gate and execute purchase
            //

            bool parentalGateWasPassed = await ParentalGate.LaunchParentalGate(this);

            if (!parentalGateWasPassed)
            {
                Console.WriteLine("SignupStepThreePage - Failed to pass parental gate. Aborting purchase");
                return;
            }

            Console.WriteLine("subscription mail is " + subscriptionMail);
            // Hiding ButtonContentGrid while the purchase runs keeps the trial button from being
            // tapped again. It is shown again once AttemptPurchase returns, whatever the result.
            ActivateLoadingIndicator();
            InAppPurchaseManager.PurchaseResult result = await InAppPurchaseManager.Instance().AttemptPurchase(subscriptionMail, productId);
            DisableLoadingIndicator();

            Console.WriteLine("SignupStepthreePage - Purchase result was " + result);

            // Any result other than Success leaves the user on this page with no further action.
            if (result == InAppPurchaseManager.PurchaseResult.Success)
            {
                //
                // If the user could activate his monthly subscription (or buy),
                // let's edit the login page entry fields accordingly.
                //

                EditLoginViewEntryFields();

                //
                // Let's also switch to the login page and try to log in.
                //

                PageManager.Instance().SwitchToLoginPage(true);

                // Awaited only after the switch to the login page, so the backup runs while the
                // user is already on the login page.
                await HttpSubscriptionUpload.BackupUpdateBackendPersistently(subscriptionMail);
            }
        }

        /// <summary>
        /// Each platform's store needs its own product id, so the id is chosen by device type.
        /// </summary>
        private string GetSubscriptionOneMonthId()
        {
            if (Phone.Instance.IsIPhone())
                return "daltavio.renewing.one.month.with.trial.id";

            if (Phone.Instance.IsAndroid())
                return "daltavio.renewing.one.month.with.trial";

            return "";
        }

        /// <summary>
        /// On iPhone the terms page opens only after the parental gate is passed. Other platforms
        /// switch straight to it.
        /// </summary>
        private async void OnTermsClicked(object sender, EventArgs args)
        {
            if (Phone.Instance.IsIPhone())
            {
                bool parentalGateWasPassed = await ParentalGate.LaunchParentalGate(this);

                if (parentalGateWasPassed)
                {
                    PageManager.Instance().SwitchToWebTermsPage();
                }
            }else
            {
                PageManager.Instance().SwitchToWebTermsPage();

            }
        }

        /// <summary>
        /// Uses the same gating as OnTermsClicked, but for the privacy page.
        /// </summary>
        private async void OnPrivacyClicked(object sender, EventArgs args)
        {
            if (Phone.Instance.IsIPhone())
            {
                bool parentalGateWasPassed = await ParentalGate.LaunchParentalGate(this);

                if (parentalGateWasPassed)
                {
                    PageManager.Instance().SwitchToWebPrivacyPage();
                }
            }else
            {
                PageManager.Instance().SwitchToWebPrivacyPage();

            }

            
        }

        private void SetupBackButton ()
        {
            TapGestureRecognizer tapGestureRecognizerBackButton = new TapGestureRecognizer();

            tapGestureRecognizerBackButton.Tapped += (sender, e) =>
            {
                OnBackbuttonTapped();
            };

            Image button = new Image
            {
                Source = "ButtonIcons/button_whiteback.png"
            };

            button.GestureRecognizers.Add(tapGestureRecognizerBackButton);

            // The back image sits at 3% of the parent width from the left and 3% of the parent
            // height from the top. Its width and height are both 7% of the parent width, so it
            // stays square. For a 400 by 800 parent this gives x 12, y 24 and a 28 by 28 size.
            SubscriptionRelativeLayout.Children.Add(button, Constraint.RelativeToParent((parent) => { return parent.Width * 0.03; }), Constraint.RelativeToParent((parent) => { return parent.Height * 0.03; }), Constraint.RelativeToParent((parent) => { return parent.Width * 0.07; }), Constraint.RelativeToParent((parent) => { return parent.Width * 0.07; }));

            // Checks the device type field directly rather than IsIPhone or IsAndroid, to pick
            // centred or fill alignment inside the constrained box.
            if (Phone.Instance.type == common.CurrentDevice.Type.iPhone)
            {
                button.VerticalOptions = LayoutOptions.Center;
                button.HorizontalOptions = LayoutOptions.Center;
            }

            if (Phone.Instance.type == common.CurrentDevice.Type.Android)
            {
                button.VerticalOptions = LayoutOptions.Fill;
                button.HorizontalOptions = LayoutOptions.Fill;
            }
        }

        private void OnBackbuttonTapped ()
        {
            Console.WriteLine("SignUpStepThreePage - On back button tapped");

            // Back leads to the login page, not to an earlier signup step.
            PageManager.Instance().SwitchToLoginPage(true);
        }

        /// <summary>
        /// Writes into the static LoginPage.Instance. If no login page exists yet, nothing is
        /// prefilled. The password comes from the signup model and is passed as an empty string
        /// when it is null.
        /// </summary>
        private void EditLoginViewEntryFields ()
        {
            LoginPage loginPage = LoginPage.Instance;

            if (loginPage == null)
            {
                return;
            }

            string password = "";

            if (galsarex.Signup.SignupManager.Instance().SignupUserModel.Password != null)
            {
                password = galsarex.Signup.SignupManager.Instance().SignupUserModel.Password;
            }

            loginPage.InsertEmailAndPasswordFields(subscriptionMail, password);
        }

        /// <summary>
        /// Must be paired with DisableLoadingIndicator, which restores the button grid.
        /// </summary>
        private void ActivateLoadingIndicator ()
        {
            LoadingIndicator.IsVisible = true;
            LoadingIndicator.IsRunning = true;

            ButtonContentGrid.IsVisible = false;
        }

        private void DisableLoadingIndicator ()
        {
            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;

            ButtonContentGrid.IsVisible = true;
        }
    }
}
