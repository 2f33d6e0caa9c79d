/*
 * Collects first name, last name and a user name for the second signup step, stores them in the
 * shared SignupUserModel and sends the signup through SignupManager.AttemptSignup. While the
 * request runs, a loading indicator replaces the button text, and together with the time of the
 * last success it blocks repeat taps. On success the email and password are copied into the login
 * page if one exists, and the page manager moves to step three with the email. An email-taken
 * response shows an alert with the address filled in.
 */
using System;
using common;
using galsarex.Core;
using galsarex.Signup;
using galsarex.Tools;
using galsarex.translation;
using galsarex.UI.Login;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Phone = galsarex.Phone;

namespace galsarex.UI.Signup
{
    public partial class SignupStepTwoPage : ContentPage
    {
        private SignupManager manager;

        /// <summary>
        /// MinValue means no success yet, so the one-minute block in the click handler cannot apply
        /// until a signup has succeeded.
        /// </summary>
        DateTime successfullySignupTime = DateTime.MinValue;

        internal SignupStepTwoPage(SignupManager manager)
        {
            InitializeComponent();

            this.manager = manager;

            SetupLabels();
        }

        void SetupLabels()
        {
            HeaderLabel.Text = AppResource.Phone_Signup_StepTwo_Header;
            SignupHereLabel.Text = AppResource.Phone_Signup_StepTwo_SignupHere;
            FirstNameEntry.Placeholder = AppResource.Phone_Signup_StepTwo_YourName;
            LastNameEntry.Placeholder = AppResource.Phone_Signup_StepTwo_LastName;
            NameDaltavioUserEntry.Placeholder = AppResource.Phone_Signup_StepTwo_DaltavioUserName;
            SignupButtonLabel.Text = AppResource.Phone_Signup_StepTwo_ButtonText;
            FooterLabel.Text = AppResource.Phone_Signup_StepTwo_Footer;

            if (Phone.Instance.IsAndroid())
            {
                HeaderLabel.FontSize = 22;

                FirstNameEntry.FontSize = 14;
                LastNameEntry.FontSize = 14;
                NameDaltavioUserEntry.FontSize = 14;
                FooterLabel.FontSize = 14;
            }
        }

        public void AdjustAlignments()
        {
            if (Phone.Instance.type != CurrentDevice.Type.Android) { return; }

            TextAlignmentHandler.AdjustEntryAlignment(FirstNameEntry);
            TextAlignmentHandler.AdjustEntryAlignment(LastNameEntry);
            TextAlignmentHandler.AdjustEntryAlignment(NameDaltavioUserEntry);
        }

        async void OnSignupButtonClicked(object sender, EventArgs args)
        {
            // Ignores taps while the indicator runs or within one minute after a success; e.g. a
            // success at 10:00:00 blocks taps until 10:01:00.
            if(LoadingIndicator.IsRunning || DateTime.Now < successfullySignupTime.AddMinutes(1))
            {
                System.Console.WriteLine("SignupStepTwoPage - Aborting signup tapped, as it is already in progress");
                return;
            }
            
            string firstname = FirstNameEntry.Text;
            string lastname = LastNameEntry.Text;
            string nameDaltavioUserEntry = NameDaltavioUserEntry.Text;

            string missingTitle = AppResource.General_Whoops; 
            string missingCancel = AppResource.General_Cancel;

            // Checks stop at the first missing field with one alert; only null or the exact empty
            // string counts as missing.
            if (MissingFirstName(firstname))
            {
                string missingFirstName = AppResource.Phone_Signup_FirstNameMissing;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, missingFirstName, missingCancel);
                return;
            }

            if (MissingLastName(lastname))
            {
                string missingLastName = AppResource.Phone_Signup_LastNameMissing;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, missingLastName, missingCancel);
                return;
            }

            if (MissingDaltavioUserName(nameDaltavioUserEntry))
            {
                string missingTimooUser = AppResource.Phone_Signup_DaltavioNameMissing;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, missingTimooUser, missingCancel);
                return;
            }

            // Reread from the entries; no await runs between the earlier reads and here, so they
            // hold the same text as the checked locals.
            manager.SignupUserModel.Firstname = FirstNameEntry.Text;
            manager.SignupUserModel.Lastname = LastNameEntry.Text;
            manager.SignupUserModel.Name = NameDaltavioUserEntry.Text;

            // Both indicator changes are posted to the main thread, so they take effect after this
            // handler yields at an await.
            ActivateLoadingIndicator();
            HttpWebSignup.SignupResponse response = await manager.AttemptSignup();
            DisableLoadingIndicator();

            // Only Success is handled in the switch; EmailAlreadyExist gets its own alert below,
            // and any other response ends with just the button restored.
            switch (response)
            {
                case HttpWebSignup.SignupResponse.Success:
                    // Recorded before leaving the page, so returning to it within a minute cannot
                    // submit again.
                    successfullySignupTime = DateTime.Now;
                    EditLoginViewEntryFields();
                    PageManager.Instance().SwitchToSignupStepThreePage(manager.SignupUserModel.Email);
                    break;
            }

            if (response == HttpWebSignup.SignupResponse.EmailAlreadyExist)
            {
                LaunchEmailTakenWarning();
            }
        }

        private void LaunchEmailTakenWarning()
        {
            // Marshalled to the main thread; the "key" placeholder in the alert text is replaced
            // by the email stored in step one.
            Device.BeginInvokeOnMainThread(async () =>
            {
                string emailTakenCancel = AppResource.General_Cancel; 
                string emailTakenTitle = AppResource.Phone_Signup_EmailAlreadyUsedHeader;
                string emailTakenContent = AppResource.Phone_Signup_EmailAlreadyUsedContent;
                emailTakenContent = emailTakenContent.Replace("key", manager.SignupUserModel.Email);
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(
                    emailTakenTitle, emailTakenContent, emailTakenCancel
                );
            });
        }


        void ActivateLoadingIndicator()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing the label makes room for the spinner on the button;
                // DisableLoadingIndicator puts the localized text back.
                SignupButtonLabel.Text = "";
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
            });
        }

        void DisableLoadingIndicator()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicator.IsRunning = false;
                SignupButtonLabel.Text = AppResource.Phone_Signup_StepTwo_ButtonText;
            });
        }

        bool MissingFirstName(string firstName)
        {
            return firstName == null || firstName.Equals("");
        }

        bool MissingLastName(string lastName)
        {
            return lastName == null || lastName.Equals("");
        }

        bool MissingDaltavioUserName(string daltavioUserName)
        {
            return daltavioUserName == null || daltavioUserName.Equals("");
        }

        /// <summary>
        /// Does nothing when no LoginPage instance exists; a null stored password is passed on as
        /// an empty string.
        /// </summary>
        void EditLoginViewEntryFields()
        {
            LoginPage loginPage = LoginPage.Instance;
            if (loginPage != null)
            {
                string password = "";
                
                if (SignupManager.Instance().SignupUserModel.Password != null)
                {
                    password = SignupManager.Instance().SignupUserModel.Password;
                }

                loginPage.InsertEmailAndPasswordFields(manager.SignupUserModel.Email, password);
            }
        }
    }
}
