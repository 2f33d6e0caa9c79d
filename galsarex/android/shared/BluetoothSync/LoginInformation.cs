/*
 * Combines the access token, refresh token and current profile into one object and converts it to
 * and from JSON with Json.NET's default settings. The property names become the JSON keys, so
 * renaming a property changes the format on both sides.
 */
using common.Core;
using Newtonsoft.Json;
using galsarex.Core;

namespace galsarex.android.shared.BluetoothSync
{
    class LoginInformation
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public Profile CurrentProfile { get; set; }

        public static string LoginInformationToJson(LoginInformation loginInformation)
        {
            return JsonConvert.SerializeObject(loginInformation);
        }

        public static LoginInformation JsonToLoginInformation(string json)
        {
            return JsonConvert.DeserializeObject<LoginInformation>(json);
        }
    }
}
