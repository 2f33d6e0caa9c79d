/*
 * Implements SecureSettings on Android by forwarding each read and write to Helpers.Settings. The
 * access, refresh, device and debug tokens each map to a property of the same name, and the
 * indexer reaches any other value by key through GetValue and SetValue. No value is transformed or
 * checked here, so what a Load or Get returns is exactly what Helpers.Settings holds.
 */
using Android.App;
using Android.Content;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace galsarex.android.Main.Storage
{
    class SecureSettingsAndroid : galsarex.Storage.SecureSettings
    {
        public override string LoadAccessToken()
        {
            return Helpers.Settings.AccessToken;
        }

        public override void SaveAccessToken(string accessToken)
        {
            Helpers.Settings.AccessToken = accessToken;
        }

        public override string LoadRefreshToken() {
            return Helpers.Settings.RefreshToken;
        }

        public override void SaveRefreshToken(string refreshToken) {
            Helpers.Settings.RefreshToken = refreshToken;
        }

        public override void SaveDeviceToken(string token)
        {
            Helpers.Settings.DeviceToken = token;
        }

        public override string GetDeviceToken() {
            return Helpers.Settings.DeviceToken;
        }

        public override void SaveDebugToken (string token) {
            Helpers.Settings.DebugToken = token;
        }

        public override string GetDebugToken() {
            return Helpers.Settings.DebugToken;
        }

        public override string this[string name]
        {
            get
            {
                return Helpers.Settings.GetValue(name);
            }
            set
            {
                Helpers.Settings.SetValue(name, value);
            }
        }
    }
}
