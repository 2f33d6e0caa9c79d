/*
 * Lets the user ask for a password reset email, with the address field prefilled from the caller.
 * The button handler checks the address locally, then shows a spinner in place of the button label
 * while AuthenticationManager sends the request, and reports the outcome in an alert. The loading
 * state is switched by two helpers that post their changes to the main thread.
 */
using common;
using common.Core;
using common.WebSync;
using System;
using System.Net.Mail;
using galsarex.translation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace galsarex.UI.ResetPassword
{
    public partial class ResetPasswordPage : ContentPage
    {
        public ResetPasswordPage(string email)
        {
            Console.WriteLine("ResetPasswordPage - Initialized");

            InitializeComponent();

            string headerText = AppResource.Phone_ResetPassword_Header;
            Title = headerText;
            ResetPasswordPageNavigationBar.SetHeaderText(headerText);

            ResetPasswordContent.Text = AppResource.Phone_ResetPassword_Content;
            SendEmailLabel.Text = AppResource.Phone_ResetPassword_SendEmail;

            EntryEmail.Text = email;

            // On Android the entry gets a smaller font and the spinner gets a margin; other
            // platforms are left unchanged.
            if (Phone.Instance.type == CurrentDevice.Type.Android)
            {
                EntryEmail.FontSize = 14;
                LoadingIndicator.Margin = new Thickness(5, 5, 5, 5);
            }
        }

        async void OnResetPasswordClicked(object sender, EventArgs args)
        {
            Console.WriteLine("ResetPasswordPage - Reset password button clicked");

            var email = EntryEmail.Text;

            // Null or empty input gets its own missing-mail alert, so only non-empty text reaches
            // the format check.
            if(email == null || email.Equals(""))
            {
                string whoops = AppResource.General_Whoops;
                var missingMail = AppResource.Phone_SignupView_MissingMail;
                var ok = AppResource.General_Cancel;
                await Application.Current.MainPage.DisplayAlert(whoops, missingMail, ok);
                return;
            }

            if (!ValidMail(email))
            {
                string whoops = AppResource.General_Whoops;
                var okAlert = AppResource.General_Cancel;
                var invalid = AppResource.Phone_SignupView_InvalidMail;
                await Application.Current.MainPage.DisplayAlert(whoops, invalid, okAlert);
                return;
            }

            ActivateLoadingIndicator();

            bool success = await AuthenticationManager.Instance(Phone.Instance).RequestPasswordReset(email);

            // The indicator is turned off whether or not the request succeeded. A false result is
            // then reported as a connection problem.
            DiableLoadingIndicator();

            if (!success)
            {
                string error = AppResource.General_Oh_No;
                var errorMessage = AppResource.Login_AlertNoConnectionContent;
                var okAlert = AppResource.General_Cancel;
                await Application.Current.MainPage.DisplayAlert(error, errorMessage, okAlert);
                return;
            }

            String message = AppResource.Phone_ResetPassword_Success;
            String content = AppResource.Phone_ResetPassword_Confirmation;
            // The confirmation text has a KEY placeholder, which is replaced by the address the
            // mail was sent to.
            content = content.Replace("KEY", email);
            await Application.Current.MainPage.DisplayAlert(message, content, "OK");
        }

        private void ActivateLoadingIndicator()
        {
            // Posted to the main thread because UI controls must be changed there.
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = true;
                LoadingIndicator.IsRunning = true;
                SendEmailLabel.Text = "";
            });
        }

        /// <summary>
        /// Undoes ActivateLoadingIndicator and restores the button label from the resources.
        /// </summary>
        private void DiableLoadingIndicator()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                LoadingIndicator.IsVisible = false;
                LoadingIndicator.IsRunning = false;
                SendEmailLabel.Text = AppResource.Phone_ResetPassword_SendEmail;
            });
        }


        private bool ValidMail(string mail)
        {
            try
            {
                var mailAddress = new MailAddress(mail);
                return (mailAddress.Address == mail);
            }
            catch
            {
                return false;
            }
        }
    }
}
