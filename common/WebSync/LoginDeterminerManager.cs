/*
 * Decides at startup whether the user counts as logged in, from the current profile id and the
 * stored tokens. Once a profile and at least one token exist, an online device defers to
 * AuthenticationManager.AttemptLoginWithLocalTokens, and its answer is returned as is. It is a
 * lazy singleton bound to the first device passed in.
 */
using System;
using System.Threading.Tasks;

namespace common.WebSync
{
    class LoginDeterminerManager
    {
        static LoginDeterminerManager instance;
        CurrentDevice device;

        LoginDeterminerManager(CurrentDevice currentDevice)
        {
            instance = this;
            device = currentDevice;
        }

        public static LoginDeterminerManager Instance(CurrentDevice currentDevice)
        {
            if (instance == null)
            {
                instance = new LoginDeterminerManager(currentDevice);
            }
            return instance;
        }

        public async Task<bool> UserLoggedInAsync()
        {
            string localId = device.ProfileManager.GetCurrentProfileId();
            if (localId == null || localId.Equals(""))
            {
                // With no current profile both stored tokens are wiped, so a later call cannot log
                // in with tokens left from before.
                device.Repository.SaveAccessToken("");
                device.Repository.SaveRefreshToken("");
                return false;
            }

            string accessToken = device.Repository.LoadAccessToken();
            string refreshToken = device.Repository.LoadRefreshToken();

            // Only both tokens being empty stops here; a refresh token alone is enough to
            // continue.
            if (accessToken.Equals("") && refreshToken.Equals(""))
            {
                Console.WriteLine("LoginDeterminer - No tokens stored. User not logged in");
                return false;
            }

            //No web syncs if no internet connection - thus if internet, validate credentials
            if (!(device.NetworkStatusManager.ConnectedToInternet()))
            {
                Console.WriteLine("LoginDeterminer - Not connected to internet in login determiner, but tokens was stored");
                // Offline, the stored tokens are trusted without being checked.
                return true;
            }

            bool loginSuccess = await device.AuthenticationManager.AttemptLoginWithLocalTokens();

            return loginSuccess;

        }

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public bool UserHasSubscription()
        {
            return true;
        }
    }
}
