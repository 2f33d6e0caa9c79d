/*
 * Play services call this service when the instance ID token changes; it makes sure the app is set
 * up, then rebuilds and re-registers the token.
 */
using Android.App;
using Android.Content;
using Android.Gms.Iid;

namespace galsarex.android.Main.PushNotifications
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.android.gms.iid.InstanceID" })]
    class InstanceIDListenerAndroid : InstanceIDListenerService
    {
        public override void OnTokenRefresh()
        {
            AndroidSetup.EnsureSetup(Android.App.Application.Context);
            DeviceTokenBuilderAndroid.Instance().BuildDeviceToken();
        }
    }

}
