/*
 * Runs the app's account pages the way a user would, from end to end. Each test starts the app
 * through the Host helper in a known state: first start, logged out, or logged in. It finds
 * controls by their x:Name through Named, acts on them by tap, click, swipe or entry text, and
 * then checks the page shown, the alert text, or the records the backend holds. Every read or
 * change of a page is wrapped in Host.OnMain. Alerts are taken one at a time through Alert and
 * must each be answered with SetResult before the flow goes on. The "app" collection keeps xUnit
 * from running this class in parallel with others in that collection, which share the static Host.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using CarouselView.FormsPlugin.Abstractions;
using galsarex.android;
using galsarex.Billing;
using galsarex.Core;
using galsarex.Signup;
using galsarex.translation;
using galsarex.UI;
using galsarex.UI.Carousel;
using galsarex.UI.Login;
using galsarex.UI.Menu;
using galsarex.UI.Menu.Profile;
using galsarex.UI.ProfileSelect;
using galsarex.UI.ResetPassword;
using galsarex.UI.Signup;
using galsarex.UI.Web;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace galsarex.Tests
{
    // The account jobs (jobs.md S2-S17, S42), each run as a user runs it from the page the app shows.
    [Collection("app")]
    public class AccountJobsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this Android setup call comes before every
        /// test.
        /// </summary>
        public AccountJobsTests()
        {
            Host.OnMain(() => AndroidSetup.EnsureSetup(Android.App.Application.Context));
        }

        // S2-S4: the walkthrough pages, "Login" (its page shows alerts), and "Try a month for free"
        // (no store history: signup step one; a stored subscription email: its alert).
        [Fact]
        public void Intro_SwipesPages_LoginAndTryForFree()
        {
            CarouselIntroPage intro = StartFirstTime();
            CarouselViewControl carousel = Host.OnMain(() => Named<CarouselViewControl>(intro, "CarouselIntroControl"));
            // The carousel's constructor adds the left swipe first, so index 0 is the left
            // recognizer. Sending it moves Position from 0 to 1.
            Host.OnMain(() => ((SwipeGestureRecognizer)carousel.GestureRecognizers[0]).SendSwiped(carousel, SwipeDirection.Left));
            // The indicators are numbered from 1, so page two's dot turns green while page one's
            // turns light grey. The test waits because the swap is not checked at once.
            Host.WaitFor(() => Indicator(intro, "Indicator_2") == "ButtonIcons/button_green_circle.png");
            Assert.Equal("ButtonIcons/button_lightgrey_circle.png", Indicator(intro, "Indicator_1"));
            // Page two's content is a ContentView around a StackLayout, and that layout's second
            // child is the header label.
            Assert.Equal(AppResource.Phone_CarouselTwo_Header, Host.OnMain(() => ((Label)((StackLayout)((ContentView)carousel.Content).Content).Children[1]).Text));

            Host.OnMain(() => Named<Button>(intro, "ButtonCarouselTryForFree").SendClicked());
            Host.WaitForPage<SignupStepOnePage>();

            // A fresh first start with a stored subscription email makes the same button show the
            // previous-purchase alert instead of step one. The email replaces the "key"
            // placeholder in that alert.
            intro = StartFirstTime();
            Host.OnMain(() => InAppPurchaseManager.Instance().SaveSubscriptionEmail("bought@example.com"));
            Host.OnMain(() => Named<Button>(intro, "ButtonCarouselTryForFree").SendClicked());
            AlertArguments alert = Alert(AppResource.Phone_PreviousPurchasesWithEmail_Content_Android.Replace("key", "bought@example.com"));
            Assert.Contains("bought@example.com", alert.Message);
            alert.SetResult(true);
            // Accepting the alert leaves the walkthrough on screen.
            Assert.Same(intro, Host.Shown());

            // The login label has no name here, so it is found among the layout's children by its
            // text.
            Host.Tap(Host.OnMain(() => Named<RelativeLayout>(intro, "CarouselIntroRelativeLayout").Children.OfType<Label>().Single(l => l.Text == AppResource.General_Login)));
            LogIn(Host.WaitForPage<LoginPage>(), Host.NewUser(), "wrong-password");
            AlertArguments wrong = Alert(AppResource.Login_AlertInvalidUsernamePasswordContent);
            Assert.Equal(AppResource.General_Oh_No, wrong.Title);
            wrong.SetResult(true);
        }

        // S11-S12: step one checks its fields, step two creates the account (an existing email gets
        // its alert), then step three.
        [Fact]
        public void Signup_ChecksTheFields_CreatesTheAccount_ThenStepThree()
        {
            CarouselIntroPage intro = StartFirstTime();
            Host.OnMain(() => Named<Button>(intro, "ButtonCarouselTryForFree").SendClicked());
            SignupStepOnePage one = Host.WaitForPage<SignupStepOnePage>();
            // Each bad entry gets its own alert and keeps step one on screen. The checks run in
            // this order: missing email, missing password, passwords that differ.
            StepOne(one, "", "secret1", "secret1", AppResource.Phone_SignupView_MissingMail);
            StepOne(one, "new@example.com", "", "", AppResource.Phone_Signup_MissingPassword);
            StepOne(one, "new@example.com", "secret1", "secret2", AppResource.Phone_Signup_PasswordsMustMatch);

            // taken is the email of an account that already exists, used below to reach the
            // email-in-use alert.
            string taken = Host.NewUser();
            // A signup the server refuses is not reported as made.
            Assert.Equal(HttpWebSignup.SignupResponse.UnknownError, HttpWebSignup.Instance().PostSignup(new SignupUserModel
            {
                Email = "refused@example.com", Password = "secret1", ConfirmPassword = "secret2", Firstname = "Ada", Lastname = "Lovelace", Name = "Ada"
            }).Result);
            // A null alert means none is expected, so step one passes and step two follows.
            StepOne(one, taken, "secret1", "secret1", null);
            SignupStepTwoPage two = Host.WaitForPage<SignupStepTwoPage>();
            Host.OnMain(() =>
            {
                Named<Entry>(two, "FirstNameEntry").Text = "Grace";
                Named<Entry>(two, "LastNameEntry").Text = "Hopper";
                Named<Entry>(two, "NameDaltavioUserEntry").Text = "Grace's day";
            });
            // The tap goes to the label's grandparent, the element that carries the button's tap.
            Host.Tap(Host.OnMain(() => (View)Named<Label>(two, "SignupButtonLabel").Parent.Parent));
            Alert(AppResource.Phone_Signup_EmailAlreadyUsedContent.Replace("key", taken)).SetResult(true);
            Assert.Same(two, Host.Shown());

            // The user starts again from the login page with another email.
            LoginPage login = StartAtLogin();
            // The sign-up link leads back to the same step-one and step-two page instances, so
            // StepOne overwrites the fields left from the earlier attempt.
            Host.Tap(Host.OnMain(() => Named<Label>(login, "LabelSignUp")));
            Assert.Same(one, Host.WaitForPage<SignupStepOnePage>());
            string email = "user" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            StepOne(one, email, "secret1", "secret1", null);
            Assert.Same(two, Host.WaitForPage<SignupStepTwoPage>());
            Host.Tap(Host.OnMain(() => (View)Named<Label>(two, "SignupButtonLabel").Parent.Parent));
            Host.WaitForPage<SignupStepThreePage>();
            // Host.Records returns the backend's stored rows. The new account must appear exactly
            // once, with the names typed in step two.
            JToken user = Host.Records()["Users"].Single(u => (string)u["Email"] == email);
            Assert.Equal(new[] { "Grace", "Hopper", "Grace's day" }, new[] { (string)user["FirstName"], (string)user["LastName"], (string)user["Name"] });
            // After signup, the login page's email field holds the new account's email.
            Assert.Equal(email, Host.OnMain(() => Named<Entry>(login, "EntryUserEmail").Text));
        }

        // S13-S14: the trial goes to the store, which does not sell here, so the page stays; terms and
        // privacy open their web pages.
        [Fact]
        public void SignupStepThree_TrialStaysUnpaid_TermsAndPrivacyOpen()
        {
            string email = Host.NewUser();
            LogIn(StartAtLogin(), email, "secret1");
            // A user with no subscription gets this alert after logging in, and accepting it leads
            // to step three.
            Alert(AppResource.Phone_Login_NoSubscription_Content).SetResult(true);
            SignupStepThreePage three = Host.WaitForPage<SignupStepThreePage>();

            RecordingBilling billing = new RecordingBilling();
            CrossInAppBilling.Current = billing;
            try
            {
                Host.Tap(Host.OnMain(() => Named<Grid>(three, "ButtonContentGrid")));
                Host.WaitFor(() => billing.Purchase != null && Host.OnMain(() => Named<Grid>(three, "ButtonContentGrid").IsVisible));
            }
            finally
            {
                CrossInAppBilling.Current = new InAppBillingImplementation();
            }
            // The recorded value is the product id, then a space, then the payload, which is the
            // user's email.
            Assert.Equal("daltavio.renewing.one.month.with.trial " + email, billing.Purchase);
            Assert.Same(three, Host.Shown());
            // An unpaid purchase must leave no subscription row on the backend.
            Assert.DoesNotContain(Host.Records()["Subscriptions"], s => (string)s["Email"] == email);

            Host.Tap(Host.OnMain(() => Named<Label>(three, "TermsLabel")));
            WebPage web = Host.WaitForPage<WebPage>();
            Assert.EndsWith("/terms-of-use", Host.OnMain(() => ((UrlWebViewSource)Named<WebView>(web, "WebViewObject").Source).Url));
            // The bar's back arrow.
            Host.OnMain(() => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PopAsync());
            // Popping the web page returns to the same step-three instance.
            Assert.Same(three, Host.WaitForPage<SignupStepThreePage>());
            Host.Tap(Host.OnMain(() => Named<Label>(three, "PrivacyLabel")));
            // The privacy link reuses the same WebPage instance and only changes its address.
            Assert.Same(web, Host.WaitForPage<WebPage>());
            Assert.EndsWith("/privacy-policy", Host.OnMain(() => ((UrlWebViewSource)Named<WebView>(web, "WebViewObject").Source).Url));

            // Hardware back is blocked on step three; its back image goes to the login page, after
            // which hardware back works again.
            Host.OnMain(() => ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PopAsync());
            Assert.Same(three, Host.WaitForPage<SignupStepThreePage>());
            // Hardware back on step three leaves step three on screen.
            Host.OnMain(() => Host.Activity.OnBackPressed());
            Assert.Same(three, Host.Shown());
            // The back image has no name, so it is picked out by its image file.
            Host.Tap(Host.OnMain(() => Named<RelativeLayout>(three, "SubscriptionRelativeLayout").Children.OfType<Image>().Single(i => ((FileImageSource)i.Source).File == "ButtonIcons/button_whiteback.png")));
            LoginPage login = Host.WaitForPage<LoginPage>();
            Host.Tap(Host.OnMain(() => Named<Label>(login, "LabelForgotPassword")));
            Host.WaitForPage<ResetPasswordPage>();
            // Once on the login side, hardware back works again and pops the reset page.
            Host.OnMain(() => Host.Activity.OnBackPressed());
            Assert.Same(login, Host.WaitForPage<LoginPage>());
        }

        // S5-S7: the rights choice is stored and explained; a wrong password gets its alert; the
        // right one is refused by the licence check, which offers step three and logs out again.
        [Fact]
        public void Login_WrongPasswordAlert_RightOneIsRefusedByTheLicenceCheck()
        {
            LoginPage login = StartAtLogin();
            AdminPickerAndroid picker = Host.OnMain(() => Named<Grid>(login, "LoginGrid").Children.OfType<AdminPickerAndroid>().Single());
            // Tapping the viewer frame stores the viewer choice. The restart before the check
            // shows the choice is kept across starts, not only in memory.
            Host.Tap(Host.OnMain(() => Named<Frame>(picker, "ViewerOnlyView")));
            Host.Stop();
            Host.Start();
            Assert.False(Host.OnMain(() => AdminManager.Instance().IsAdminUser()));
            Host.Tap(Host.OnMain(() => Named<Frame>(picker, "EditAuthorizationView")));
            Assert.True(Host.OnMain(() => AdminManager.Instance().IsAdminUser()));

            // The tap goes to the info label's parent, which opens the explanation alert.
            Host.Tap(Host.OnMain(() => Named<Label>(login, "AdminInfoLabel").Parent));
            AlertArguments info = Alert("Edit rights allows you to create, edit and delete activities on the app. You will also be able to switch between Daltavio universes."
                + "\n\nMaybe you do not want access to these options on this device? Then the viewer rights is the choice for you.");
            Assert.Equal(new[] { "Which rights suits you best?", "OK" }, new[] { info.Title, info.Cancel });
            // The alert has only one button, "OK", as its cancel button, so it is answered with
            // false.
            info.SetResult(false);

            string email = Host.NewUser();
            LogIn(login, email, "wrong-password");
            Alert(AppResource.Login_AlertInvalidUsernamePasswordContent).SetResult(true);
            Assert.Same(login, Host.Shown());

            LogIn(login, email, "secret1");
            // The right password passes login but fails the licence check. The check's alert
            // offers a continue button that opens step three.
            AlertArguments alert = Alert(AppResource.Phone_Login_NoSubscription_Content);
            Assert.Equal(AppResource.Phone_Login_NoSubscription_Continue, alert.Accept);
            alert.SetResult(true);
            Host.WaitForPage<SignupStepThreePage>();
            // The refusal logged the user out again, so a restart does not pass the check.
            Assert.IsType<LoginPage>(Host.Start());
        }

        // S16: the reset request reaches the server and the app confirms it; an empty email is caught.
        [Fact]
        public void ResetPassword_RequestsTheResetAndConfirms_EmptyEmailIsCaught()
        {
            string email = Host.NewUser();
            LoginPage login = StartAtLogin();
            Host.OnMain(() => Named<Entry>(login, "EntryUserEmail").Text = email);
            Host.Tap(Host.OnMain(() => Named<Label>(login, "LabelForgotPassword")));
            ResetPasswordPage reset = Host.WaitForPage<ResetPasswordPage>();
            // The reset page takes over the email already typed on the login page.
            Assert.Equal(email, Host.OnMain(() => Named<Entry>(reset, "EntryEmail").Text));

            Host.Tap(Host.OnMain(() => (View)Named<Label>(reset, "SendEmailLabel").Parent.Parent));
            // This confirmation text uses the placeholder "KEY" in capitals, unlike the "key" of
            // the signup alerts. Replace matches case, so the placeholder must be given exactly.
            Alert(AppResource.Phone_ResetPassword_Confirmation.Replace("KEY", email)).SetResult(true);
            // The backend must hold a reset request for this email.
            Assert.Contains(Host.Records()["PasswordResets"], r => (string)r["Email"] == email);

            Host.OnMain(() => Named<Entry>(reset, "EntryEmail").Text = "");
            Host.Tap(Host.OnMain(() => (View)Named<Label>(reset, "SendEmailLabel").Parent.Parent));
            // An empty email gets the same missing-email alert that signup uses.
            Alert(AppResource.Phone_SignupView_MissingMail).SetResult(true);
            Assert.Same(reset, Host.Shown());
        }

        // S17 (reached by S37 behind the licence check): the platform's list, drawn by the head's
        // renderer and adapter; a tap on a row chooses that profile and opens the main page.
        [Fact]
        public void ProfileChoice_TapOnANativeRowChoosesThatProfile()
        {
            string email = Host.NewUser();
            // The profile is added on the backend before the app starts, so the user has two
            // profiles to choose from.
            string second = AddProfile(email, "Second");
            AppPage app = StartLoggedIn(email);
            ProfileView profile = ProfileTab(app);
            Host.Tap(Host.OnMain(() => Named<Grid>(profile, "ChangeUniverseGrid")));
            ProfileSelectPage select = Host.WaitForPage<ProfileSelectPage>();

            Host.OnMain(() =>
            {
                DaltavioListViewProfileSelect list = ((StackLayout)select.Content).Children.OfType<DaltavioListViewProfileSelect>().Single();
                // The renderer type is looked up the same way Forms registers it for this list
                // type and is built with the activity. SetElement then creates the native ListView
                // and its adapter.
                ListViewRenderer renderer = (ListViewRenderer)Activator.CreateInstance(Registrar.Registered.GetHandlerType(list.GetType()), Host.Activity);
                renderer.SetElement(list);
                Android.Widget.ListView native = renderer.Control;
                Android.Widget.BaseAdapter adapter = (Android.Widget.BaseAdapter)native.Adapter;
                // One row per profile: two here.
                Assert.Equal(2, adapter.Count);
                // The row is found by the text of its profile_name view, because the row order is
                // not fixed.
                int row = Enumerable.Range(0, adapter.Count).Single(i => adapter.GetView(i, null, native).FindViewById<Android.Widget.TextView>(Resource.Id.profile_name).Text == "Second");
                // The native list counts its header views in click positions, so the row index is
                // offset by HeaderViewsCount.
                Assert.True(native.PerformItemClick(adapter.GetView(row, null, native), native.HeaderViewsCount + row, adapter.GetItemId(row)));
            });
            Host.WaitForPage<AppPage>();
            // The chosen profile becomes the current one, with the id the backend gave when it was
            // added.
            Assert.Equal(second, Phone.Instance.ProfileManager.GetCurrentProfileId());
            // The Me tab's name label updates after the choice, so the test waits for it.
            Host.WaitFor(() => Host.OnMain(() => Named<Label>(profile, "UserNameLabel").Text) == "Second");
        }

        // S42: logging out on the Me tab clears the tokens and the profile and shows the login page.
        [Fact]
        public void Logout_ClearsTokensAndProfile_ShowsLogin()
        {
            AppPage app = StartLoggedIn(Host.NewUser());
            ProfileView profile = ProfileTab(app);
            Host.Tap(Host.OnMain(() => (View)Named<Label>(profile, "LogoutLabel").Parent));
            Host.WaitForPage<LoginPage>();
            // Logout leaves the tokens as empty strings, not null, while the current profile id
            // becomes null.
            Assert.Equal("", Phone.Instance.Repository.LoadAccessToken());
            Assert.Equal("", Phone.Instance.Repository.LoadRefreshToken());
            Assert.Null(Phone.Instance.ProfileManager.GetCurrentProfileId());
            Assert.Empty(Phone.Instance.ProfileManager.GetProfiles());
        }

        // The first start: the app's stored properties are gone.
        private static CarouselIntroPage StartFirstTime()
        {
            // The app is stopped before the file is deleted, so the next Start finds no stored
            // properties and shows the walkthrough.
            Host.Stop();
            File.Delete(Path.Combine(Environment.GetEnvironmentVariable("GALSAREX_DATA_DIR"), "PropertyStore.forms"));
            return Assert.IsType<CarouselIntroPage>(Host.Start());
        }

        // A later start with no one logged in.
        private static LoginPage StartAtLogin()
        {
            // The first Start makes sure there is a running app to log out of. The second Start
            // then shows the page for a logged-out user.
            Host.Start();
            Host.OnMain(() => Phone.Instance.ApplicationStateManager.LogOut());
            return Assert.IsType<LoginPage>(Host.Start());
        }

        // Behind the licence check, on a later start (the first start shows the walkthrough).
        private static AppPage StartLoggedIn(string email)
        {
            return Assert.IsType<AppPage>(Host.StartLoggedIn(email));
        }

        /// <summary>
        /// Fills both fields and taps the login button's grandparent. It does not wait, so callers
        /// wait next on an alert or a page.
        /// </summary>
        private static void LogIn(LoginPage login, string email, string password)
        {
            Host.OnMain(() =>
            {
                Named<Entry>(login, "EntryUserEmail").Text = email;
                Named<Entry>(login, "EntryUserPassword").Text = password;
            });
            Host.Tap(Host.OnMain(() => (View)Named<Label>(login, "ButtonLoginLabel").Parent.Parent));
        }

        /// <summary>
        /// alert is the message expected after tapping Next; if it is null, no alert is expected
        /// and the caller waits for step two. Here the tap goes to the label's parent, not its
        /// grandparent.
        /// </summary>
        private static void StepOne(SignupStepOnePage one, string email, string password, string confirm, string alert)
        {
            Host.OnMain(() =>
            {
                Named<Entry>(one, "EmailEntry").Text = email;
                Named<Entry>(one, "PasswordEntry").Text = password;
                Named<Entry>(one, "ConfirmPasswordEntry").Text = confirm;
            });
            Host.Tap(Host.OnMain(() => (View)Named<Label>(one, "NextButtonLabel").Parent));
            if (alert != null)
            {
                Alert(alert).SetResult(true);
                Assert.Same(one, Host.Shown());
            }
        }

        /// <summary>
        /// Opens the Me tab from the menu. The menu grid must hold exactly one visible ProfileView
        /// afterwards, or Single fails.
        /// </summary>
        private static ProfileView ProfileTab(AppPage app)
        {
            MenuView menu = Host.OnMain(() => Named<Grid>(app, "AppGrid").Children.OfType<MenuView>().Single());
            Host.Tap(Host.OnMain(() => (View)Named<Label>(menu, "LabelProfileButton").Parent));
            return Host.OnMain(() => Named<Grid>(menu, "MenuGrid").Children.OfType<ProfileView>().Single(v => v.IsVisible));
        }

        /// <summary>
        /// Gives the dot's image file: green for the current page, light grey for the others.
        /// </summary>
        private static string Indicator(CarouselIntroPage intro, string name)
        {
            return Host.OnMain(() => ((FileImageSource)Named<Image>(intro, name).Source).File);
        }

        private static T Named<T>(Element scope, string name) where T : Element
        {
            // FindByName gives null for an unknown name. IsAssignableFrom fails on that null or on
            // a wrong type, so the test stops here and not later on a null.
            return Assert.IsAssignableFrom<T>(scope.FindByName<T>(name));
        }

        // The next alert with this text; the onboarding offer an admin gets on a first visit of the
        // main page (which may come late from another test) is declined on the way.
        private static AlertArguments Alert(string message)
        {
            AlertArguments alert = Host.Dialog<AlertArguments>();
            // Onboarding offers are answered and skipped one by one until another alert arrives.
            // Only that alert's message is checked.
            while (alert.Title == AppResource.Phone_Onboarding_Popup_Header)
            {
                alert.SetResult(true);
                alert = Host.Dialog<AlertArguments>();
            }
            Assert.Equal(message, alert.Message);
            return alert;
        }

        // A profile made on the portal (the backend's stand-in endpoint); gives its id.
        private static string AddProfile(string email, string name)
        {
            StringContent body = new StringContent(new JObject { ["ProfileName"] = name }.ToString(), Encoding.UTF8, "application/json");
            return (string)JObject.Parse(new HttpClient().PostAsync(Host.Url + "/_standin/users/" + email + "/profiles", body).Result.Content.ReadAsStringAsync().Result)["ProfileId"];
        }

        // The billing stand-in, noting what the app asks it to buy.
        private class RecordingBilling : IInAppBilling
        {
            readonly IInAppBilling store = new InAppBillingImplementation();
            /// <summary>
            /// volatile, so the test's polling read sees the value wherever the app called
            /// PurchaseAsync.
            /// </summary>
            public volatile string Purchase;

            public System.Threading.Tasks.Task<bool> ConnectAsync() => store.ConnectAsync();
            public System.Threading.Tasks.Task DisconnectAsync() => store.DisconnectAsync();
            public System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType) => store.GetPurchasesAsync(itemType);

            public System.Threading.Tasks.Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
            {
                Purchase = productId + " " + payload;
                return store.PurchaseAsync(productId, itemType, payload);
            }
        }
    }
}
