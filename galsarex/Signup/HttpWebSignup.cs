/*
 * Sends a user signup to the server's "api/users" endpoint and turns the outcome into one of three
 * SignupResponse values. Instance() hands out one shared object. The model overload forwards
 * fields to the string overload, which builds an anonymous request body, posts it through
 * CustomHttpClient and reads the reply as text. An "already exists" message in the body maps to
 * EmailAlreadyExist, any other non-success status or thrown exception to UnknownError, and
 * everything else to Success, so no exception leaves PostSignup.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using common.WebSync;

namespace galsarex.Signup
{
    class HttpWebSignup
    {
        public enum SignupResponse
        {
            Success, UnknownError, EmailAlreadyExist
        }

        private static HttpWebSignup instance;

        public static HttpWebSignup Instance()
        {
            if (instance == null)
            {
                instance = new HttpWebSignup();
            }
            return instance;
        }

        public async Task<SignupResponse> PostSignup(SignupUserModel model)
        {
            // Only six model fields are forwarded: Phone, Address, Zipcode and City go out as
            // empty strings here, and the model's Promocode, AssociateProfile, Token and other
            // settings are not read.
            return await PostSignup(model.Firstname, model.Lastname, model.Name, model.Password, model.ConfirmPassword, model.Email, "", "", "", "");
        }
        public async Task<SignupResponse> PostSignup(string firstName, string lastName, string daltavioUserName, string password, string confirmPassword, string email, string phone, string address, string zipcode, string city)
        {
            string fragmentPath = "api/users";
            Console.WriteLine("HttpWebSignup - Signing up for email " + email);

            try
            {
                // The body sends AssociatProfile as true and the promo code, token, language,
                // currency and subscription as empty strings, whatever the caller set.
                var result = await CustomHttpClient.PostAsync(fragmentPath, new
                 {
                     FirstName = firstName,
                     LastName = lastName,
                     Name = daltavioUserName, 
                     Password = password,
                     ConfirmPassword = confirmPassword,
                     UserEmail = email,
                     AssociatProfile = true,
                     Promocode = "",
                     Token = "",
                     PreferedLanguage = "",
                     Currency = "",
                     Subscription = "",
                     Phone = phone,
                     Address = address,
                     Zipcode = zipcode,
                     City = city
                 },
                 null,
                30000
                );

                var resultString = await result.Content.ReadAsStringAsync();
                Console.WriteLine("HttpWebSignup - Response was " + resultString);
                // A response with this text is an existing email; any other error status is an
                // unknown error.
                if (resultString.Contains("User already exists"))
                {
                    return SignupResponse.EmailAlreadyExist;
                }
                if (!result.IsSuccessStatusCode)
                {
                    return SignupResponse.UnknownError;
                }
                return SignupResponse.Success;
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("HttpWebSignup - Time out exception when performing sign up");
                return SignupResponse.UnknownError;
            }
            catch (Exception exception)
            {
                Console.WriteLine("HttpWebSignup - Exception when sign up was called. " + exception);
                return SignupResponse.UnknownError;
            }
        }
    }
}
