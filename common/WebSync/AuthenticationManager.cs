/*
 * Checks and renews the user's sign-in against the OAuth token endpoint and the app API, storing
 * tokens through device.Repository. Login with saved tokens tries the stored access token first by
 * calling a protected API endpoint, then falls back to the refresh-token grant, which replaces
 * only the access token. Password login stores both tokens, and a password reset goes to the
 * identity provider's change-password endpoint. The one instance is created lazily and keeps the
 * device it was first given. Hosts pass through CustomHttpClient.ApiHost, so an environment
 * override reroutes these calls too.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using common.Tools;
using System.Threading;

namespace common.WebSync
{
	class AuthenticationManager
	{
		static AuthenticationManager instance;
		CurrentDevice device;

		const string auth0_domain = "auth.example";
		const string autho_client_id = "YOUR_AUTH0_CLIENT_ID";

		AuthenticationManager(CurrentDevice currentDevice)
		{
            instance = this;
			device = currentDevice;
		}

		/// <summary>
		/// Lazy singleton: a later call with a different device still returns the instance holding
		/// the first device.
		/// </summary>
		public static AuthenticationManager Instance(CurrentDevice currentDevice)
		{
			if (instance == null)
			{
				instance = new AuthenticationManager(currentDevice);
			}
			return instance;
		}

		public async Task<bool> AttemptLoginWithLocalTokens()
		{
			// When offline this returns false without reading either token.
			if (!(device.NetworkStatusManager.ConnectedToInternet()))
				return false;

			bool accessTokenValid = await AttemptLoginWithLocalAccessToken();
			if (accessTokenValid)
				return true;

			// Reached only when the access-token check returned false, i.e. no token, an empty
			// profile list or a 401.
			bool refreshTokenValid = await AttemptLoginWithLocalRefreshToken();
			if (refreshTokenValid)
				return true;

			return false;
		}

		/// <summary>
		/// Empty string counts as no token. Any response other than a "[]" body or a 401 counts as
		/// valid, so a 500 also keeps the user logged in.
		/// </summary>
		async Task<bool> AttemptLoginWithLocalAccessToken()
		{
			string currentAccessToken = device.Repository.LoadAccessToken();
			Console.WriteLine("AuthenticationManager - Attempting to login with the local hidden Access token");
			if (currentAccessToken.Equals(""))
				return false;

			string queryString = "/api/profileAccess";

			HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, queryString);

			string profilesString = string.Empty;
			// Converted to 3000 ms for CustomHttpClient.SendAsync, much shorter than its 30-second
			// default.
			int timeoutSeconds = 3;

            try
			{
				// Passing null for the session id means no session header is added, only the
				// bearer token and client header.
				HttpResponseMessage response = await  CustomHttpClient.SendAsync(request, device, null, (timeoutSeconds * 1000));
				Console.WriteLine("NetworkStatusManager - Response for get profiles: " + response.StatusCode.ToString());
				profilesString = await (response.Content.ReadAsStringAsync());
				if (profilesString.Equals("[]") || response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
				{
					Console.WriteLine("Error in WebPortalHandler.GetProfileList() - invalid access token. User is logged of");
					return false;
				}
				Console.WriteLine("AuthenticationManager - User remains logged in. Access token used successfully");
				return true;
			}
			catch (TaskCanceledException e)
			{
                Console.WriteLine("AuthenticationManager - User remains logged in. Failed to use access token due to time out, properly due to poor/no internet. Exception " + e.ToString());
				return true;
			}
			catch (TimeoutException te)
			{
                Console.WriteLine("AuthenticationManager - User remains logged in. Failed to use access token due to Exception " + te.ToString());
				return true;
			}
			catch(Exception e)
            {
                Console.WriteLine("AuthenticationManager -  User remains logged in. Failed to use access token due to time out, properly due to poor/no internet. Exception " + e.ToString());
                return true;
            }

		}

		/// <summary>
		/// Exceptions from PostAsync are not caught here and reach the caller. On success only the
		/// access token is saved; the stored refresh token is kept for later renewals.
		/// </summary>
		public async Task<bool> AttemptLoginWithLocalRefreshToken()
		{
			string refreshToken = device.Repository.LoadRefreshToken();
			string userEmail = device.Repository.LoadUserEmail();

			Console.WriteLine("Attempting to login with the local Refresh token");

			if (refreshToken.Equals(""))
				return false;

			HttpClient client = new HttpClient();
            client.DefaultRequestHeaders.TryAddWithoutValidation("content-type", "application/json");


            var values = new
            {
                grant_type = "refresh_token",
                client_id = autho_client_id,
                refresh_token = refreshToken
            };

            // The refresh grant is sent as a JSON body, while password login below sends a
            // form-encoded body.
            var content = new StringContent(JsonConvert.SerializeObject(values), Encoding.UTF8, "application/json");
            var response = await client.PostAsync(CustomHttpClient.ApiHost("https://" + auth0_domain) + "/oauth/token", content);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                Console.WriteLine(await response.Content.ReadAsStringAsync());
                Console.WriteLine();
                Console.WriteLine("AuthenticationHandler - Attempted to use refresh token but failed. Response status code " + response.StatusCode + " and response: " + response);
                return false;
            }

            Console.WriteLine("AuthenticationHandler - Successfully used the refresh token. The access token has been updated");

            // Only access_token is read from the reply; scope, id_token and token_type are
            // deserialized but unused here.
            RefreshToken updatedTokens = JsonConvert.DeserializeObject<RefreshToken>(await response.Content.ReadAsStringAsync());
            device.Repository.SaveAccessToken(updatedTokens.access_token);
            return true;

        }
        /// <summary>
        /// Password grant; the offline_access scope is what asks the provider to return a
        /// refresh_token along with the access token.
        /// </summary>
        public async Task<LoginAttempt> AttemptLoginAsync(string username, string password)
        {
            HttpClient client = new HttpClient();
            DateTime startTime = DateTime.Now;
            var list = new List<KeyValuePair<string, string>>()
            {
                { "username", username },
                { "password", password },
                { "grant_type", "password" },
                { "scope", "openid app_metadata offline_access" },
                { "client_id", autho_client_id },
                { "audience", "https://api.example" }
            };
            var content = new FormUrlEncodedContent(list);

			try
			{
				var response = await client.PostAsync(CustomHttpClient.ApiHost("https://" + auth0_domain) + "/oauth/token", content);

				string responseAsString = await response.Content.ReadAsStringAsync();

				Console.WriteLine("AuthenticationManager - Auth0 responded with status code " + response.StatusCode);

				// Any non-200 status, including server errors, is reported as a wrong email or
				// password.
				if (response.StatusCode != System.Net.HttpStatusCode.OK)
				{
					return LoginAttempt.WrongMailOrPassword;
				}

				LoginResponse responseMembers = JsonConvert.DeserializeObject<LoginResponse>(responseAsString);
				device.Repository.SaveAccessToken(responseMembers.access_token);
				device.Repository.SaveRefreshToken(responseMembers.refresh_token);

				return LoginAttempt.Success;
			}
			catch (Exception e)
			{
				Console.WriteLine("AuthenticationManager - AttemptLoginAsync failed with exception " + e);
				return LoginAttempt.UnknownError;
			}

        }

        public async Task<bool> RequestPasswordReset(string email)
        {

            HttpClient client = new HttpClient();
            DateTime startTime = DateTime.Now;
            var list = new List<KeyValuePair<string, string>>()
            {
                { "email", email },
                { "connection", "Username-Password-Authentication" },
                { "client_id", autho_client_id }
            };
            var content = new FormUrlEncodedContent(list);

            try
            {
                // Ten-second limit; a timeout lands in the catch and returns false like any other
                // failure.
                client.Timeout = TimeSpan.FromSeconds(10);
                var response = await client.PostAsync(CustomHttpClient.ApiHost("https://" + auth0_domain) + "/dbconnections/change_password", content);

                string responseAsString = await response.Content.ReadAsStringAsync();

                Console.WriteLine("AuthenticationManager - Result on request password reset for email " + email + " is " + responseAsString);

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                    return false;

                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("AuthenticationManager - Password reset for email " + email + " failed with exception " + e);
                return false;
            }

        }
        /// <summary>
        /// Same check as the access-token step of local login, so a timeout or network error also
        /// reports the token as valid.
        /// </summary>
        public async Task<bool> AccessTokenIsValid()
        {
            bool accessTokenValid = await AttemptLoginWithLocalAccessToken();
            return accessTokenValid;

        }

        /// <summary>
        /// Property names match the token endpoint's JSON field names so Newtonsoft can map them
        /// without attributes.
        /// </summary>
        class LoginResponse
        {
            public string access_token { get; set; }
            public string refresh_token { get; set; }
            public int expires_in { get; set; }
        }

        class RefreshToken
        {
            public string access_token { get; set; }
            public string scope { get; set; }
            public string id_token { get; set; }
            public string token_type { get; set; }
        }

        public enum LoginAttempt
        {
            Success = 0,
            WrongMailOrPassword = 1,
            UnknownError = 2
        }
    }
}
