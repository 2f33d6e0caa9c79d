/*
 * Holds the state of the two-step signup flow in one shared object: the SignupUserModel being
 * filled in and the two step pages. The private constructor builds both pages once, each with a
 * reference back to this manager. The page getters re-run each page's AdjustAlignments before
 * returning the same page instance. AttemptSignup posts the current model through HttpWebSignup
 * and returns its SignupResponse unchanged.
 */
using System;
using System.Threading.Tasks;
using galsarex.Core;
using galsarex.UI.Signup;
using Xamarin.Forms;
using static common.WebSync.CustomHttpClient;

namespace galsarex.Signup
{
    internal class SignupManager
    {
        private static SignupManager instance;

        public SignupUserModel SignupUserModel;

        SignupStepOnePage SignupStepOnePage;
        SignupStepTwoPage SignupStepTwoPage;


        public string SignupComment = "";

        private SignupManager()
        {
            SignupUserModel = new SignupUserModel();
            SignupStepOnePage = new SignupStepOnePage(this);
            SignupStepTwoPage = new SignupStepTwoPage(this);
        }

        public static SignupManager Instance()
        {
            if (instance == null)
            {
                instance = new SignupManager();
            }
            return instance;
        }

        public SignupStepOnePage GetSignupStepOnePage()
        {
            SignupStepOnePage.AdjustAlignments();
            return SignupStepOnePage;
        }

        public SignupStepTwoPage GetSignupStepTwoPage()
        {
            SignupStepTwoPage.AdjustAlignments();
            return SignupStepTwoPage;
        }

        public async Task<HttpWebSignup.SignupResponse> AttemptSignup()
        {
            return await HttpWebSignup.Instance().PostSignup(SignupUserModel);
        }

        private void LaunchEmailTakenWarning()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                var cancel = translation.AppResource.General_Cancel;
                var title = translation.AppResource.Phone_Signup_EmailAlreadyUsedHeader;
                var message = translation.AppResource.Phone_Signup_EmailAlreadyUsedContent;
                // The localized message carries the literal placeholder "key", which is replaced
                // with the entered email; the whole alert runs inside BeginInvokeOnMainThread
                // because it touches the UI.
                message = message.Replace("key", SignupUserModel.Email);
                await Application.Current.MainPage.DisplayAlert(title, message, cancel);
            });
        }
    }
}
