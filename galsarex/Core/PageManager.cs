/*
 * Keeps two Xamarin.Forms navigation stacks, one rooted at a LoginPage and one at an AppPage, and
 * swaps Application.Current.MainPage between them as the user moves between the logged-out and
 * logged-in parts of the app. One lazily created instance holds both stacks. Each switch method
 * makes sure the stack it needs exists and is current, then pushes or pops pages on it. Most
 * switches queue their work with Device.BeginInvokeOnMainThread, so they can be called from any
 * thread and return before the UI changes. Several push methods use a stack without building it,
 * so an earlier switch to that side must have run first.
 */
using System;
using Xamarin.Forms;
using galsarex.UI.Onboarding;
using galsarex.Core;
using galsarex.UI;
using galsarex.Signup;
using galsarex.UI.Signup;
using galsarex.UI.Settings;
using galsarex.UI.Web;
using System.Net.Mail;
using common.Core;
using galsarex.UI.ProfileSelect;
using galsarex.UI.Login;
using galsarex.UI.ResetPassword;
using galsarex.HttpCalls;
using galsarex.UI.Carousel;

namespace galsarex.Core
{
    class PageManager
    {
        /// <summary>
        /// Set to true on entering signup step three, which is left only through the login page;
        /// switching to the login page sets it back.
        /// </summary>
        public static bool DisableAndroidHardwareBackButton = false;

        /// <summary>
        /// Created on the first Instance() call and never replaced afterwards; IsInitialized
        /// reports whether that has happened.
        /// </summary>
        static PageManager instance;
        /// <summary>
        /// Built by SetupLoginNavigationPage and null until then, so methods that push onto it
        /// without calling that setup need an earlier switch to the login side.
        /// </summary>
        NavigationPage loginNavigationPage;
        /// <summary>
        /// Built by SetupMainNavigationPage; GetMainNavigationMage returns null until that has run.
        /// </summary>
        NavigationPage mainNavigationPage;

        /// <summary>
        /// The first call creates the manager and every later call returns that same object.
        /// </summary>
        public static PageManager Instance()
        {
            if (instance != null)
            {
                return instance;
            }
            else
            {
                instance = new PageManager();
                return instance;
            }
        }

        /// <summary>
        /// Builds the main stack when it is missing or has lost its root page, then makes it the
        /// app's main page. The MainPage comparison keeps a repeated call from reassigning the
        /// stack that is already shown.
        /// </summary>
        void SetupMainNavigationPage()
        {
            if (mainNavigationPage == null || mainNavigationPage.RootPage == null)
            {
                Console.WriteLine("PageManager - MainPage initialized");
                var appPage = new AppPage();
                Color barColor = Color.White;
                // Only the main stack gets a bar colour: Android uses a fixed hex colour and other
                // platforms use white.
                if (Phone.Instance.IsAndroid())
                {
                    barColor = Color.FromHex("428DFF");
                }
                
                mainNavigationPage = new NavigationPage(appPage) 
                {
                    BarBackgroundColor = barColor
                };
                // The root AppPage shows no navigation bar or back button, so the stack's bar
                // appears only on pages that are pushed with a bar.
                NavigationPage.SetHasNavigationBar(appPage, false);
                NavigationPage.SetHasBackButton(appPage, false);
                RemoveBackButtonText(appPage);
            }
            if (Application.Current.MainPage != mainNavigationPage)
            {
                Console.WriteLine("PageManager - Current Page set to MainPage");
                Application.Current.MainPage = mainNavigationPage;
            }
        }

        /// <summary>
        /// Login-side twin of SetupMainNavigationPage. Its stack keeps the default bar colour.
        /// </summary>
        void SetupLoginNavigationPage()
        {
            if (loginNavigationPage == null || loginNavigationPage.RootPage == null)
            {
                Console.WriteLine("PageManager - LoginPage initialized");
                var loginPage = new LoginPage();
                loginNavigationPage = new NavigationPage(loginPage);
                NavigationPage.SetHasNavigationBar(loginPage, false);
                NavigationPage.SetHasBackButton(loginPage, false);
                RemoveBackButtonText(loginPage);
            }
            if (Application.Current.MainPage != loginNavigationPage)
            {
                Console.WriteLine("PageManager - CurrentPage set to LoginPage");
                Application.Current.MainPage = loginNavigationPage;
            }
        }

        /// <summary>
        /// Clears the back-button flag at once, even when the switch itself is queued. With
        /// startThread set to false, MainPage is changed directly, so the caller must already be on
        /// the UI thread.
        /// </summary>
        public void SwitchToLoginPage(bool startThread = true) 
        {
            DisableAndroidHardwareBackButton = false;
            if (startThread)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetupLoginNavigationPage();
                    // PopToRootAsync is not awaited, so the stack is reset in the background and
                    // pages left from an earlier visit, such as signup, reset or web pages, are
                    // removed.
                    loginNavigationPage.PopToRootAsync();
                });
            }
            else
            {
                SetupLoginNavigationPage();
                loginNavigationPage.PopToRootAsync();
            }
        }

        /// <summary>
        /// Shows the logged-in stack, pops it back to AppPage, then calls AppPage.UpdateAppStatic.
        /// The pop is not awaited, so that update can run before the pop has finished.
        /// </summary>
        public void SwitchToMasterPage(bool startThread = true)
        {
            if (startThread)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    SetupMainNavigationPage();
                    mainNavigationPage.PopToRootAsync();
                    AppPage.UpdateAppStatic();
                });
            }
            else
            {
                SetupMainNavigationPage();
                mainNavigationPage.PopToRootAsync();
                AppPage.UpdateAppStatic();
            }

        }

        /// <summary>
        /// Replaces MainPage with a new CarouselIntroPage that sits in neither stack, so
        /// PopFromCurrentPage only logs an error while it is shown. Both stacks are kept and reused
        /// by the next switch.
        /// </summary>
        public void SwitchToCarouselPage(bool startThread = true)
        {
            if (startThread)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Application.Current.MainPage = new CarouselIntroPage();
                });
            }
            else
            {
                Application.Current.MainPage = new CarouselIntroPage();
            }
        }

        /// <summary>
        /// Always marshals to the UI thread, unlike the methods that take startThread. The page is
        /// created on the calling thread, while its navigation settings and the push happen inside
        /// the queued callback.
        /// </summary>
        public void SwitchToProfileSelectPage(bool fromLogin)
        {
            var profileSelectPage = new ProfileSelectPage();

            Device.BeginInvokeOnMainThread(() =>
            {
                NavigationPage.SetHasNavigationBar(profileSelectPage, false);
                NavigationPage.SetHasBackButton(profileSelectPage, false);
                RemoveBackButtonText(profileSelectPage);
                // fromLogin picks the stack: true pushes onto the login stack and false onto the
                // main stack, and that stack is built and shown first.
                if (fromLogin)
                {
                    SetupLoginNavigationPage();
                    loginNavigationPage.PushAsync(profileSelectPage);
                }
                else
                {
                    SetupMainNavigationPage();
                    mainNavigationPage.PushAsync(profileSelectPage);
                }
            });
        }

        /// <summary>
        /// Runs on the calling thread and uses the main stack without building it, so a main-stack
        /// switch must already have run and the caller must be on the UI thread. hasNavigationBar
        /// controls both the bar and the back button.
        /// </summary>
        public void SwitchToFromMainPage(Page page, bool hasNavigationBar)
        {
            NavigationPage.SetHasNavigationBar(page, hasNavigationBar);
            NavigationPage.SetHasBackButton(page, hasNavigationBar);


            mainNavigationPage.PushAsync(page);

            RemoveBackButtonText(page);
        }

        /// <summary>
        /// Pops one page from whichever stack is the current MainPage. When MainPage is neither
        /// stack, as with the carousel, nothing is popped and an error is logged.
        /// </summary>
        public void PopFromCurrentPage()
        {
            if (Application.Current.MainPage == mainNavigationPage)
            {
                mainNavigationPage.PopAsync();
            }
            else if (Application.Current.MainPage == loginNavigationPage)
            {
                loginNavigationPage.PopAsync();
            }
            else
            {
                Console.WriteLine("PageManager - >> ERROR << - Pop from current page called, but current page could not be identified");
            }
        }

        /// <summary>
        /// Pushes onto the main stack without setting it up, so that stack must already exist.
        /// Unlike the other pushes, it leaves the back-button title unchanged.
        /// </summary>
        public void SwitchToOnboardingPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var onboardingPage = new OnboardingPage();
                NavigationPage.SetHasNavigationBar(onboardingPage, false);
                NavigationPage.SetHasBackButton(onboardingPage, false);
                mainNavigationPage.PushAsync(onboardingPage);

            });
        }

        /// <summary>
        /// The navigation bar flags are not set here, so the settings page keeps whatever it has;
        /// SettingsPage.Instance() is called once for the push and once for the title.
        /// </summary>
        public void SwitchToSettingsPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                mainNavigationPage.PushAsync(SettingsPage.Instance());
                RemoveBackButtonText(SettingsPage.Instance());
       
            });
        }

        /// <summary>
        /// The portal page goes on the main stack with its bar and back button shown.
        /// </summary>
        public void SwitchToWebPagePortal()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var webPage = WebPage.InstancePortal(); // get portal page
                NavigationPage.SetHasNavigationBar(webPage, true);
                NavigationPage.SetHasBackButton(webPage, true);
                mainNavigationPage.PushAsync(webPage); // open portal page
                RemoveBackButtonText(webPage);
            });
        }

        /// <summary>
        /// The terms and privacy pages go on the login stack, which must already exist because
        /// these methods do not build it.
        /// </summary>
        public void SwitchToWebTermsPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var webPage = WebPage.InstanceTerms(); // get terms page
                NavigationPage.SetHasNavigationBar(webPage, true);
                NavigationPage.SetHasBackButton(webPage, true);
                loginNavigationPage.PushAsync(webPage); // open terms page
                RemoveBackButtonText(webPage);
            });
        }

        public void SwitchToWebPrivacyPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var webPage = WebPage.InstancePrivacy(); // get privacy page
                NavigationPage.SetHasNavigationBar(webPage, true);
                NavigationPage.SetHasBackButton(webPage, true);
                loginNavigationPage.PushAsync(webPage); // open privacy page
                RemoveBackButtonText(webPage);
            });
        }

        /// <summary>
        /// Signup steps one and two show a bar and back button only on iPhone. SignupManager
        /// supplies the page, and the login stack is built and shown before the push.
        /// </summary>
        public void SwitchToSignupStepOnePage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupLoginNavigationPage();
                var showNavBar = Phone.Instance.IsIPhone();
                var signupPage = SignupManager.Instance().GetSignupStepOnePage();
                NavigationPage.SetHasNavigationBar(signupPage, showNavBar);
                NavigationPage.SetHasBackButton(signupPage, showNavBar);
                loginNavigationPage.PushAsync(signupPage);
                RemoveBackButtonText(signupPage);
            });
        }


        public void SwitchToSignupStepTwoPage()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                SetupLoginNavigationPage();
                var showNavBar = Phone.Instance.IsIPhone();
                var signupPage = SignupManager.Instance().GetSignupStepTwoPage();
                NavigationPage.SetHasNavigationBar(signupPage, showNavBar);
                NavigationPage.SetHasBackButton(signupPage, showNavBar);
                loginNavigationPage.PushAsync(signupPage);
                RemoveBackButtonText(signupPage);
            });
        }

        /// <summary>
        /// Uses the login stack without building it, so signup must already be running there. The
        /// page has no bar or back button, and the flag is set inside the queued callback, so it
        /// changes only when the UI thread runs that callback.
        /// </summary>
        public void SwitchToSignupStepThreePage(string subscriptionEmail)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var signupPage = SignupStepThreePage.Instance(subscriptionEmail);
                PageManager.DisableAndroidHardwareBackButton = true;
                NavigationPage.SetHasNavigationBar(signupPage, false);
                NavigationPage.SetHasBackButton(signupPage, false);
                RemoveBackButtonText(signupPage);
                loginNavigationPage.PushAsync(signupPage);
      
            });
        }

        /// <summary>
        /// Creates a new ResetPasswordPage for the given email on each call and pushes it onto the
        /// login stack, which must already exist. The bar and back button are shown only on iPhone.
        /// </summary>
        public void SwitchToResetPasswordPage(string email)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                var resetPage = new ResetPasswordPage(email);
                var hasNavigationBar = Phone.Instance.IsIPhone();
                NavigationPage.SetHasNavigationBar(resetPage, hasNavigationBar);
                NavigationPage.SetHasBackButton(resetPage, hasNavigationBar);
                RemoveBackButtonText(resetPage);
                loginNavigationPage.PushAsync(resetPage);
            });
        }

        /// <summary>
        /// Clears the title that the back button shows when it leads back to this page.
        /// </summary>
        void RemoveBackButtonText(Page page)
        {
            NavigationPage.SetBackButtonTitle(page, "");
        }

        /// <summary>
        /// Returns the main stack, or null before SetupMainNavigationPage has run.
        /// </summary>
        public Page GetMainNavigationMage()
        {
            return mainNavigationPage;
        }

        /// <summary>
        /// Reports whether Instance() has been called, without creating the manager.
        /// </summary>
        public static bool IsInitialized()
        {
            return instance != null;
        }

    }
}
