/*
 * Callback contract for incoming Wear data maps and keyed text messages.
 */
using Android.Gms.Wearable;

namespace galsarex.android.shared.BluetoothSync
{
    internal interface IBluetoothSyncReceiver
    {
        void OnDataMapReceived(DataMap dataMap);
        void OnMessageReceived(string key, string message);
    }
}
