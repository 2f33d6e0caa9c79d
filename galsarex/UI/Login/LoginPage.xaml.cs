/*
 * Drives the phone login screen: it fills texts and the platform layout, signs the user in, checks
 * the subscription, loads profile data and hands off to the next page through PageManager. A login
 * click checks connectivity, then AttemptLogin authenticates and fetches profiles, and
 * OnSuccessfulAuth0Login checks the subscription. An approved user continues through
 * OnSuccessfulLogin; any other status is logged out again and shown an explanation. The sign-up
 * button instead looks for a stored subscription email and earlier store purchases before opening
 * sign-up. On iPhone a System.Timers.Timer cycles nine watch frames every two seconds, with each
 * image change queued onto the main thread.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

using common;
using common.Core;
using common.WebSync;

using Xamarin.Forms;
using Timer = System.Timers.Timer;

using galsarex.Billing;
using galsarex.Core;
using galsarex.Signup;

using galsarex.translation;

namespace galsarex.UI.Login
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Points to the most recently constructed page; each constructor call overwrites it.
        /// </summary>
        public static LoginPage Instance;

        /// <summary>
        /// Created lazily by StartGifAnimation. It stays null on Android, where the animation is
        /// never started.
        /// </summary>
        private System.Timers.Timer timer;

        /// <summary>
        /// Current frame number of the watch animation, kept between 1 and 9 by OnAnimationUpdate.
        /// </summary>
        private int animationStatus;

        /// <summary>
        /// The nine frames are loaded once by SetupGifAnimation and chosen by AnimationUpdate.
        /// </summary>
        private ImageSource watchAnimation1;
        private ImageSource watchAnimation2;
        private ImageSource watchAnimation3;
        private ImageSource watchAnimation4;
        private ImageSource watchAnimation5;
        private ImageSource watchAnimation6;
        private ImageSource watchAnimation7;
        private ImageSource watchAnimation8;
        private ImageSource watchAnimation9;

        public LoginPage()
        {
            InitializeComponent();

            Instance = this;

            // Setup initial email given from local save, and text fields with translations.
            EntryUserEmail.Text = Phone.Instance.Repository.LoadUserEmail();

            SetupTextFields();

            // iPhone keeps the default row layout, starts the watch animation and places the iOS
            // admin picker at column 1, row 9 of the grid.
            if (Phone.Instance.type == CurrentDevice.Type.iPhone)
            {
                LayoutSignUp.IsVisible = true;
                SetupGifAnimation();

                LoginGrid.Children.Add(new AdminPickerIOS(), 1, 9);
            }
            // Android shrinks row 1 and enlarges row 14 by star weight, hides the animation image
            // instead of starting it, and uses smaller entry fonts. A device of any other type
            // gets neither branch, so no admin picker is added.
            if (Phone.Instance.type == CurrentDevice.Type.Android)
            {
                LayoutSignUp.IsVisible = true;
                LoginGrid.RowDefinitions[1].Height =
                    new GridLength(5, GridUnitType.Star);
                LoginGrid.RowDefinitions[14].Height =
                    new GridLength(35, GridUnitType.Star);

                ImageWatchAnimation.IsVisible = false;

                EntryUserEmail.FontSize = 14;
                EntryUserPassword.FontSize = 14;

                LoadingIndicator.Margin = new Thickness(5, 5, 5, 5);

                LoginGrid.Children.Add(new AdminPickerAndroid(), 1, 9);
            }
        }

        /// <summary>
        /// The frames must be loaded before StartGifAnimation runs, because each tick assigns one
        /// of these fields to the image.
        /// </summary>
        public void SetupGifAnimation()
        {
            this.watchAnimation1 = ImageSource.FromFile("WatchAnimation/watchAnimation1.png");
            this.watchAnimation2 = ImageSource.FromFile("WatchAnimation/watchAnimation2.png");
            this.watchAnimation3 = ImageSource.FromFile("WatchAnimation/watchAnimation3.png");
            this.watchAnimation4 = ImageSource.FromFile("WatchAnimation/watchAnimation4.png");
            this.watchAnimation5 = ImageSource.FromFile("WatchAnimation/watchAnimation5.png");
            this.watchAnimation6 = ImageSource.FromFile("WatchAnimation/watchAnimation6.png");
            this.watchAnimation7 = ImageSource.FromFile("WatchAnimation/watchAnimation7.png");
            this.watchAnimation8 = ImageSource.FromFile("WatchAnimation/watchAnimation8.png");
            this.watchAnimation9 = ImageSource.FromFile("WatchAnimation/watchAnimation9.png");

            StartGifAnimation();
        }

        /// <summary>
        /// Applies localised strings to every label and placeholder. The login button text set here
        /// is the same text DiableLoadingIndicator restores later.
        /// </summary>
        private void SetupTextFields()
        {
            // Text
            LabelLogin.Text = AppResource.General_Login;
            LabelNoUser.Text = AppResource.Login_LabelNoUser;
            LabelSignUp.Text = AppResource.Login_LabelSignUp;
            LabelForgotPassword.Text = AppResource.Phone_Login_ForgotPassword;

            //// Daltavio description
            LabelDaltavioDescription.Text = AppResource.Login_LabelDescription;

            // Entries
            EntryUserEmail.Placeholder = AppResource.Login_EntryYourEmail;
            EntryUserPassword.Placeholder = AppResource.Login_EntryYourPassword;

            // Login button text
            ButtonLoginLabel.Text = AppResource.General_Login;

            // Admin info text
            AdminInfoLabel.Text = AppResource.Phone_Login_WhatDoesThisMean;
        }

        /// <summary>
        /// Saves the email when the user finishes the field, so the constructor can prefill it on
        /// the next launch.
        /// </summary>
        private void EntryUserEmailCompleted(object sender, EventArgs e)
        {
            string email = ((Entry)sender).Text;
            Phone.Instance.Repository.SaveUserEmail(email);
        }

        /// <summary>
        /// A tap anywhere on the surrounding frame moves focus into the entry.
        /// </summary>
        void OnFrameUserEmailTapped(object sender, EventArgs e)
        {
            EntryUserEmail.Focus();
        }

        void OnFramePasswordTapped(object sender, EventArgs e)
        {
            EntryUserPassword.Focus();
        }

        /// <summary>
        /// Blanks the button label so the spinner shows in its place. Every exit of the login flow
        /// must call DiableLoadingIndicator, or the button stays blank.
        /// </summary>
        private void ActivateLoadingIndicator()
        {
            LoadingIndicator.IsVisible = true;
            LoadingIndicator.IsRunning = true;
            ButtonLoginLabel.Text = "";

        }

        private void DiableLoadingIndicator()
        {
            LoadingIndicator.IsVisible = false;
            LoadingIndicator.IsRunning = false;
            ButtonLoginLabel.Text = AppResource.General_Login;
        }

        /// <summary>
        /// Does nothing on Android, so the sign-up label stays visible there. Elsewhere the changes
        /// are queued onto the main thread and take effect after the current call returns.
        /// </summary>
        private void ActivateLoadingIndicatorSignup()
        {
            if (Phone.Instance.IsAndroid())
            {
                Console.WriteLine("LoginView - Loading indicator disabled for Android during signup");
                return;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                LabelSignUp.IsVisible = false;
                LoadingIndicatorSignup.IsVisible = true;
                LoadingIndicatorSignup.IsRunning = true;
            });
        }

        private void DisableLoadingIndicatorSignup()
        {
            if (Phone.Instance.IsAndroid()) return;
            Device.BeginInvokeOnMainThread(() =>
            {
                LabelSignUp.IsVisible = true;
                LoadingIndicatorSignup.IsVisible = false;
                LoadingIndicatorSignup.IsRunning = false;
            });
        }

        /// <summary>
        /// As an async void handler, this starts AttemptLogin without waiting for it; the login
        /// runs on its own from there.
        /// </summary>
        private async void OnLoginButtonClicked(object sender, EventArgs args)
        {
            Console.WriteLine("LoginView - Login button 'clicked'");

            // Handle connection problems (if any).
            if (Phone.Instance.NetworkStatusManager.ConnectedToInternet())
            {
                AttemptLogin();
            }
            else
            {
                string title = AppResource.General_Oh_No;
                string content = AppResource.Login_AlertNoConnectionContent;
                string cancel = AppResource.General_Cancel;

                // When offline, only this alert is shown and the spinner is never started.
                await Application.Current.MainPage.DisplayAlert(title, content, cancel);
            }
        }

        /// <summary>
        /// The email is saved before authenticating, so it is kept even when the login fails. Each
        /// failure branch restores the button, either before or after its alert.
        /// </summary>
        private async void AttemptLogin()
        {
            ActivateLoadingIndicator();

            string userEmail = EntryUserEmail.Text;
            string password = EntryUserPassword.Text;
            Phone.Instance.Repository.SaveUserEmail(userEmail);

            AuthenticationManager.LoginAttempt loginAttemptResult
                = await Phone.Instance.AuthenticationManager.AttemptLoginAsync(userEmail, password);

            switch (loginAttemptResult)
            {
                // An unknown error reuses the no-connection message.
                case AuthenticationManager.LoginAttempt.UnknownError:
                    string unknownErrorTitle = AppResource.General_Oh_No;
                    string unknownErrorContent = AppResource.Login_AlertNoConnectionContent;
                    string unknownErrorCancel = AppResource.General_Cancel;
                    DiableLoadingIndicator();
                    await Application.Current.MainPage.DisplayAlert(unknownErrorTitle, unknownErrorContent, unknownErrorCancel);
                    break;
                case AuthenticationManager.LoginAttempt.WrongMailOrPassword:

                    string wrongMailTitle = AppResource.General_Oh_No;
                    string wrongMailContent = AppResource.Login_AlertInvalidUsernamePasswordContent;
                    string wrongMailCancel = AppResource.General_Cancel;
                    DiableLoadingIndicator();
                    await Application.Current.MainPage.DisplayAlert(wrongMailTitle, wrongMailContent, wrongMailCancel);
                    break;
                case AuthenticationManager.LoginAttempt.Success:
                    // Profiles are fetched before the subscription check. A failed fetch ends the
                    // flow here with the no-connection alert.
                    bool fetchWasSuccessful = await Phone.Instance.WebApiManager.GetProfiles(10);
                    if (fetchWasSuccessful)
                    {
                        // The animation stops only on this path; the failure paths leave it
                        // running because the page stays open.
                        StopGifAnimation();
                        OnSuccessfulAuth0Login(userEmail);
                    }
                    else
                    {

                        string failedCreationTitle = AppResource.General_Oh_No;
                        string failedCreationContent = AppResource.Login_AlertNoConnectionContent;
                        string failedCreationCancel = AppResource.General_Cancel;

                        // Here the alert is awaited before the spinner is removed, so the spinner
                        // keeps running behind the alert until it is dismissed.
                        await Application.Current.MainPage.DisplayAlert(failedCreationTitle, failedCreationContent, failedCreationCancel);
                        DiableLoadingIndicator();
                    }
                    break;
            }
        }


        /// <summary>
        /// Only an Approved status clears the password and moves on. Every other status logs the
        /// user out again (so a restart does not pass the check), then tries to recover an existing
        /// store purchase, then explains the status to the user.
        /// </summary>
        private async void OnSuccessfulAuth0Login(String email)
        {
            // The password entry is cleared only on Approved; for every other status it stays
            // filled.
            SubscriptionManager.SubscriptionStatus subscriptionStatus = await Phone.Instance.SubscriptionManager.GetSubscriptionStatus(email);
            switch (subscriptionStatus)
            {
                case SubscriptionManager.SubscriptionStatus.Approved:
                    this.EntryUserPassword.Text = "";
                    OnSuccessfulLogin();
                    break;
                default:
                    Phone.Instance.ApplicationStateManager.LogOut();
                    DiableLoadingIndicator();

                    if (Phone.Instance.IsIPhone())
                    {
                        InAppPurchaseManagerIOS.Instance().TransferPotentialPreviousPurchase();
                    }
                    else
                    {
                        // On Android the report to the backend runs on a thread-pool thread and is
                        // awaited, so the status alert appears only after it finishes. The iPhone
                        // call is made inline.
                        await Task.Run(() =>
                        {
                            InAppPurchaseManager.Instance().SendPotentialSubscriptionInfoToBackend();
                        });
                    }

                    await OnFailedApproval(email: email, status: subscriptionStatus);
                    break;
            }
        }
        /// <summary>
        /// Chooses the alert from the status. NoSubscription and ExpiredUnknown consult the store
        /// purchase history, ExpiredApple gets the iOS text, and ExpiredStripe and ExpiredGoogle
        /// share the Stripe text. Any other status shows no alert.
        /// </summary>
        private async Task OnFailedApproval(string email, SubscriptionManager.SubscriptionStatus status)
        {
            if (status == SubscriptionManager.SubscriptionStatus.NoSubscription || status == SubscriptionManager.SubscriptionStatus.ExpiredUnknown)
            {
                InAppPurchaseManager.PurchaseHistoryStatus hasPreviousPurchases =
                    await InAppPurchaseManager.Instance().HasPreviousPurchases();

                DiableLoadingIndicator();
                // Only NoHistory offers to continue: confirming opens sign-up step three with the
                // email, and cancelling leaves the user on this page. Any other history result,
                // including a failed check, gets the with-history message.
                if (hasPreviousPurchases == InAppPurchaseManager.PurchaseHistoryStatus.NoHistory)
                {
                    string title = AppResource.Phone_Login_NoSubscription_Header;
                    string content = AppResource.Phone_Login_NoSubscription_Content;
                    string @continue = AppResource.Phone_Login_NoSubscription_Continue;
                    string cancel = AppResource.General_Cancel;

                    bool result = await Application.Current.MainPage.DisplayAlert(title, content, @continue, cancel);
                    if (result)
                    {
                        PageManager.Instance().SwitchToSignupStepThreePage(email);
                    }
                }
                else
                {
                    string title = AppResource.Phone_Login_NoSubscriptionWithHistory_Header;
                    string content = AppResource.Phone_Login_NoSubscriptionWithHistory_Content;
                    string cancel = AppResource.General_Cancel;

                    await Application.Current.MainPage.DisplayAlert(title, content, cancel);
                }
            }

            // Runs for every status; after the earlier calls it just reapplies the idle button
            // state.
            DiableLoadingIndicator();

            if (status == SubscriptionManager.SubscriptionStatus.ExpiredApple)
            {
                string title = AppResource.Phone_Login_ExpiredSubscription_IOS_Header;
                string content = AppResource.Phone_Login_ExpiredSubscription_IOS_Content;
                string cancel = AppResource.General_Cancel;
                await Application.Current.MainPage.DisplayAlert(title, content, cancel);
            }

            if (status == SubscriptionManager.SubscriptionStatus.ExpiredStripe || status == SubscriptionManager.SubscriptionStatus.ExpiredGoogle)
            {
                string title = AppResource.Phone_Login_ExpiredSubscription_Stripe_Header;
                string content = AppResource.Phone_Login_ExpiredSubscription_Stripe_Content;
                string cancel = AppResource.General_Cancel;
                await Application.Current.MainPage.DisplayAlert(title, content, cancel);
            }
        }

        private async void OnSuccessfulLogin()
        {
            // With exactly one profile, it is selected automatically and its schedule, missing
            // images and questions are fetched one after another, with the spinner still running.
            // Zero profiles or several go straight to the profile picker.
            if (Phone.Instance.ProfileManager.GetProfiles().Count == 1)
            {
                Phone.Instance.ProfileManager.UpdateCurrentProfile(Phone.Instance.ProfileManager.GetProfiles()[0]);
                await Phone.Instance.WebApiManager.UpdateDaltavioSchedule(30);
                await Phone.Instance.WebApiManager.GetMissingImages(30);
                await Phone.Instance.WebApiManager.GetQuestions(30);
                // Login is recorded only after all three fetches have completed; their results are
                // not checked here.
                Phone.Instance.ApplicationStateManager.Login();
                DiableLoadingIndicator();

                galsarex.Core.PageManager.Instance().SwitchToMasterPage(true);
            }
            else
            {
                DiableLoadingIndicator();
                galsarex.Core.PageManager.Instance().SwitchToProfileSelectPage(fromLogin: true);
            }
        }

        // The timer fires off the main thread, so UI updates must be
        // dispatched to the main thread to avoid crashing the app.
        private void SetupAnimationThread()
        {
            // Ticks every 2000 ms. System.Timers.Timer repeats by default, so the handler keeps
            // firing until StopGifAnimation.
            timer = new Timer();
            timer.Interval = 2000;

            Console.WriteLine("LoginView - WatchAnimation started");
            timer.Elapsed += (sender, e) =>
            {
                OnAnimationUpdate();
            };
        }

        /// <summary>
        /// Queues the image change onto the main thread, then advances the counter. From 9 it
        /// becomes 10 and wraps to 1, so the sequence runs 1 to 9 and repeats.
        /// </summary>
        private void OnAnimationUpdate()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                AnimationUpdate(animationStatus);
            });

            animationStatus++;

            if (animationStatus == 10)
            {
                animationStatus = 1;
            }
        }

        /// <summary>
        /// Maps frame numbers 1 to 9 onto the loaded images; any other number leaves the current
        /// image unchanged.
        /// </summary>
        internal void AnimationUpdate(int status)
        {
            if (status == 1)
            {
                ImageWatchAnimation.Source = watchAnimation1;
                return;
            }

            if (status == 2)
            {
                ImageWatchAnimation.Source = watchAnimation2;
                return;
            }

            if (status == 3)
            {
                ImageWatchAnimation.Source = watchAnimation3;
                return;
            }

            if (status == 4)
            {
                ImageWatchAnimation.Source = watchAnimation4;
                return;
            }

            if (status == 5)
            {
                ImageWatchAnimation.Source = watchAnimation5;
                return;
            }

            if (status == 6)
            {
                ImageWatchAnimation.Source = watchAnimation6;
                return;
            }

            if (status == 7)
            {
                ImageWatchAnimation.Source = watchAnimation7;
                return;
            }

            if (status == 8)
            {
                ImageWatchAnimation.Source = watchAnimation8;
                return;
            }

            if (status == 9)
            {
                ImageWatchAnimation.Source = watchAnimation9;
            }
        }

        /// <summary>
        /// Resets the sequence to frame 1, creates the timer on first use and starts it only when
        /// it is not already running.
        /// </summary>
        public void StartGifAnimation()
        {
            animationStatus = 1;
            if (timer == null)
            {
                SetupAnimationThread();
            }

            if (timer != null && !timer.Enabled)
            {
                timer.Start();
            }

        }

        /// <summary>
        /// Pauses the ticks without disposing the timer, so StartGifAnimation can resume it. A null
        /// timer, as on Android, is skipped.
        /// </summary>
        public void StopGifAnimation()
        {
            if (timer != null)
            {
                Console.WriteLine("LoginView - WatchAnimation stopped");
                timer.Stop();
            }
        }

        private async void OnSignUpClicked(object sender, EventArgs args)
        {
            if (EntryUserEmail.Text != null && EntryUserEmail.Text.Equals("daltavio.test.signup") && EntryUserPassword.Text != null && EntryUserPassword.Text.Equals("signup123"))
            {
                PageManager.Instance().SwitchToSignupStepOnePage();

                SignupManager.Instance().SignupComment = "Sandbox signup";

                return;
            }

            // On the normal sign-up path, a stored subscription email or any earlier store
            // purchase blocks a new sign-up with an explanation. Sign-up step one opens only when
            // neither is found.
            ActivateLoadingIndicatorSignup();

            //Return if email is already set. This is available in the device Properties
            //and is set for users that have bought a subscription through the daltavio webpage
            string email = InAppPurchaseManager.Instance().LoadSubscriptionEmail();
            if (email != null)
            {
                DisableLoadingIndicatorSignup();

                string content = "";

                if (Phone.Instance.IsIPhone())
                {
                    content = AppResource.Phone_PreviousPurchasesWithEmail_Content_IOS;
                }
                if (Phone.Instance.IsAndroid())
                {
                    content = AppResource.Phone_PreviousPurchasesWithEmail_Content_Android;
                }

                string title = AppResource.Phone_PreviousPurchases_Header;
                string cancel = AppResource.General_Cancel;

                // The resource text holds the placeholder "key", which is replaced by the stored
                // email. On a device that is neither iPhone nor Android the content stays empty.
                content = content.Replace("key", email);

                await Application.Current.MainPage.DisplayAlert(title, content, cancel);
                return;
            }

            InAppPurchaseManager.PurchaseHistoryStatus hasPreviousPurchases = await InAppPurchaseManager.Instance().HasPreviousPurchases();

            // The spinner is stopped before the switch, so it is gone whichever alert or page
            // follows.
            DisableLoadingIndicatorSignup();

            switch (hasPreviousPurchases)
            {
                case InAppPurchaseManager.PurchaseHistoryStatus.HasHistory:

                    string content = "";
                    if (Phone.Instance.IsAndroid())
                    {
                        content = AppResource.Phone_PreviousPurchases_Content_Android;
                    }
                    if (Phone.Instance.IsIPhone())
                    {
                        content = AppResource.Phone_PreviousPurchases_Content_IOS;
                    }

                    string title = AppResource.Phone_PreviousPurchases_Header;
                    string cancel = AppResource.General_Cancel;

                    await Application.Current.MainPage.DisplayAlert(title, content, cancel);
                    break;
                case InAppPurchaseManager.PurchaseHistoryStatus.CannotConnect:
                    string unknownTitle = AppResource.Phone_FailedItunesConnet_Header;
                    string unknownContent = AppResource.Phone_FailedItunesConnet_Content;
                    string unknownCancel = AppResource.General_Cancel;
                    await Application.Current.MainPage.DisplayAlert(unknownTitle, unknownContent, unknownCancel);
                    break;
                // NoHistory and any other unlisted result go on to a fresh sign-up.
                default:
                    //Attempt signup
                    PageManager.Instance().SwitchToSignupStepOnePage();
                    break;
            }
        }

        /// <summary>
        /// Fills both entries through the main thread, so this can be called from a background
        /// thread. The email is saved at once, before the queued UI update runs.
        /// </summary>
        public void InsertEmailAndPasswordFields(string email, string password)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                EntryUserEmail.Text = email;
                EntryUserPassword.Text = password;
            });

            Phone.Instance.Repository.SaveUserEmail(email);
        }

        private void OnForgotPasswordClicked(object sender, EventArgs args)
        {
            // Passes the current entry text, which may be null or empty, on to the reset page.
            string email = EntryUserEmail.Text;
            PageManager.Instance().SwitchToResetPasswordPage(email);
        }

        /// <summary>
        /// Explains the edit and view rights of the admin picker. The text is inline: Danish for the
        /// exact code "da", English for every other code.
        /// </summary>
        private void OnInfoStackLayoutTapped(object sender, EventArgs args)
        {
            Console.WriteLine("LoginView - On info tapped");

            string languageCode = AppResource.General_Language_Code;
            string title = "";
            string content = "";
            string okButtonText = "";
            string linebreaks = "";

            // Only on iPhone is the message prefixed with a line break.
            if (Phone.Instance.IsIPhone())
            {
                linebreaks = "\n";
            }

            if (languageCode.Equals("da"))
            {
                title = "Hvad skal du kunne på denne enhed?";
                content = linebreaks + "Vælger du 'Kan redigere', så kan du oprette, redigere og slette aktiviteter inde i appen. Du kan også skifte i mellem universer uden at logge af og på\n\nHvis du ikke ønsker dette på denne enhed kan du vælge 'Kan se' i stedet";
                okButtonText = "OK";
            }
            else
            {
                title = "Which rights suits you best?";
                content = linebreaks + "Edit rights allows you to create, edit and delete activities on the app. You will also be able to switch between Daltavio universes.\n\nMaybe you do not want access to these options on this device? Then the viewer rights is the choice for you.";
                okButtonText = "OK";
            }

            // The alert task is discarded, so the handler returns at once while the alert stays
            // open on its own.
            _ = Application.Current.MainPage.DisplayAlert(title, content, okButtonText);
        }
    }

}
