/*
 * Collects the email and two password fields for the first signup step, checks them in a fixed
 * order and stops at the first failure with an alert. Once every check passes, the email is
 * scanned for a list of flagged substrings, and if any are found the user must confirm the address
 * in a two-button alert. Only on approval are the three values written into the shared
 * SignupManager's SignupUserModel and the page manager switched to step two. SetupLabels fills the
 * localized texts at construction, while AdjustAlignments is public and is not called from this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using galsarex.Core;
using galsarex.Signup;
using galsarex.Tools;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.Signup
{
    public partial class SignupStepOnePage : ContentPage
    {
        /// <summary>
        /// Shared signup state; this page writes only Email, Password and ConfirmPassword into its
        /// SignupUserModel.
        /// </summary>
        private SignupManager manager;

        internal SignupStepOnePage(SignupManager manager)
        {
            InitializeComponent();

            this.manager = manager;

            // Texts are set after InitializeComponent because the named controls exist only once
            // the XAML has loaded.
            SetupLabels();
        }

        public void AdjustAlignments()
        {
            // Only Android devices get the entry alignment change; on any other device type this
            // returns at once.
            if (Phone.Instance.type != common.CurrentDevice.Type.Android) { return; }

            TextAlignmentHandler.AdjustEntryAlignment(EmailEntry);
            TextAlignmentHandler.AdjustEntryAlignment(PasswordEntry);
            TextAlignmentHandler.AdjustEntryAlignment(ConfirmPasswordEntry);
        }

        void SetupLabels()
        {
            HeaderLabel.Text = AppResource.Phone_Signup_StepOne_Header;
            SignupHereLabel.Text = AppResource.Phone_Signup_StepOne_SignupHere;
            EmailEntry.Placeholder = AppResource.Phone_Signup_StepOne_Email;
            PasswordEntry.Placeholder = AppResource.Phone_Signup_StepOne_Password;
            ConfirmPasswordEntry.Placeholder = AppResource.Phone_Signup_StepOne_ConfirmPassword;
            NextButtonLabel.Text = AppResource.Phone_Signup_StepOne_NextButton;
            FooterLabel.Text = AppResource.Phone_Signup_StepOne_Footer;

            // Android gets smaller fixed font sizes; other platforms keep whatever sizes the
            // controls already have.
            if (Phone.Instance.IsAndroid())
            {
                HeaderLabel.FontSize = 22;

                EmailEntry.FontSize = 14;
                PasswordEntry.FontSize = 14;
                ConfirmPasswordEntry.FontSize = 14;
                FooterLabel.FontSize = 14;
            }
        }

        /// <summary>
        /// Checks run in order: mail present, mail parses, password present, at least six
        /// characters, confirmation matches. Each failure shows one alert and returns, so a later
        /// check can rely on the earlier ones, e.g. the length check never sees a null password.
        /// </summary>
        async void OnNextButtonClicked(object sender, EventArgs args)
        {

            string email = EmailEntry.Text;
            string password = PasswordEntry.Text;
            string passwordConfirm = ConfirmPasswordEntry.Text;

            string missingTitle = AppResource.General_Whoops; 
            string missingCancel = AppResource.General_Cancel;

            if (MailMissing(email))
            {
                string missingMail = AppResource.Phone_SignupView_MissingMail;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, missingMail, missingCancel);
                return;
            }

            if (!ValidMail(email))
            {
                string invalidMail = AppResource.Phone_SignupView_InvalidMail;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, invalidMail, missingCancel);
                return;
            }

            if (PasswordMissing(password))
            {
                string missingPassword = AppResource.Phone_Signup_MissingPassword;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, missingPassword, missingCancel);
                return;
            }

            if (InvadlidPassword(password))
            {
                string passwordTooShort = AppResource.Phone_Signup_PasswordMustBeSixCharacters;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, passwordTooShort, missingCancel);
                return;
            }

            if (PasswordsDoNotMatch(password, passwordConfirm))
            {
                string notMatch = AppResource.Phone_Signup_PasswordsMustMatch;
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(missingTitle, notMatch, missingCancel);
                return;
            }

            // Reached only with a valid address; flagged substrings here are warnings the user may
            // accept, not errors.
            List<string> weirdEmailCharacters = GetWeirdEmailCharacters(email);

            // Starts as true so an address with no flagged substrings moves on without any prompt.
            bool aproove = true;

            if (0 < weirdEmailCharacters.Count)
            {
                string weirdTitle = AppResource.Phone_SignUpPage_WeirdEmail_Header;
                string weirdContent = AppResource.Phone_SignUpPage_WeirdEmail_Content;
                string weirdAccept = AppResource.Phone_SignUpPage_WeirdEmail_Accept;

                // The resource text holds KEY1 and KEY2 placeholders; KEY1 becomes the email in
                // parentheses on its own line.
                weirdContent = weirdContent.Replace("KEY1", "\n(" + email + ")\n");

                // Builds a quoted, comma-joined list, e.g. found "+" and "/" gives a newline
                // followed by '+','/'.
                string listedWeirdChars = "\n";
                bool first = true;

                foreach (string weirdChar in weirdEmailCharacters)
                {
                    if (!first)
                    {
                        listedWeirdChars += ",";
                    }
                    listedWeirdChars += ("'" + weirdChar + "'");
                    first = false;
                }

                weirdContent = weirdContent.Replace("KEY2", listedWeirdChars);


                // The four-argument DisplayAlert returns true for the accept button and false for
                // cancel, so cancel keeps the user on this page to edit the address.
                aproove = await Xamarin.Forms.Application.Current.MainPage.DisplayAlert(weirdTitle,weirdContent,weirdAccept,missingCancel);
            }

            // Values are stored only here, after all checks and any confirmation, so a failed or
            // cancelled attempt leaves the model untouched by this handler.
            if (aproove)
            {
                manager.SignupUserModel.Email = email;
                manager.SignupUserModel.Password = password;
                manager.SignupUserModel.ConfirmPassword = passwordConfirm;

                PageManager.Instance().SwitchToSignupStepTwoPage();
            }
        }

        bool MailMissing(string mail)
        {
            // Only null or the exact empty string counts as missing; whitespace-only input passes
            // here and is left to ValidMail.
            return mail == null || mail.Equals("");
        }

        bool ValidMail(string mail)
        {
            try
            {
                MailAddress mailAddress = new MailAddress(mail);

                return (mailAddress.Address == mail);
            }
            catch
            {
                return false;
            }
        }

        List<string> GetWeirdEmailCharacters(string mail)
        {
            // Matches are substring tests, so multi-character entries like ".cmo" match anywhere
            // in the address. Results follow this array's order, not their position in the mail,
            // and each entry appears once however often it occurs.
            string[] illegalCharacters =  {" ","!","\"","#","'","&","%","<","=",">","|","[","]","\\","/",".cmo",".ocm","+"};

            List<string> foundCharacters = new List<string>();
            
            foreach (string illegalCharacter in illegalCharacters)
            {
                if (mail.Contains(illegalCharacter))
                {
                    foundCharacters.Add(illegalCharacter);
                }
            }

            return foundCharacters;
        }

        bool PasswordMissing(string password)
        {
            return password == null || password.Equals("");
        }

        bool InvadlidPassword(string password)
        {
            // Counts UTF-16 chars; callers reach this only after PasswordMissing has ruled out
            // null.
            return password.Length < 6;
        }

        bool PasswordsDoNotMatch(string password, string passwordConfirm)
        {
            // Ordinal, case-sensitive comparison; a null confirmation counts as a mismatch.
            return !password.Equals(passwordConfirm);
        }

    }
}
