/*
 * Key strings for the messages exchanged with wearable nodes. KeyDivider is the separator
 * BluetoothSyncManager puts between a key and its message text, and splits on when a message
 * arrives.
 */
namespace galsarex.android.shared.BluetoothSync
{
    class BluetoothSyncKeys
    {
        public static readonly string DataMapKeyPlacementKey = "DataMapKeyPlacementKey";
        public static readonly string LoginRequestKey = "LoginRequestKey";
        public static readonly string AccessTokenKey = "AccessTokenKey";
        public static readonly string RefreshTokenKey = "RefreshTokenKey";
        public static readonly string LoginInfoKey = "LoginInfoKey";
        public static readonly string PingKey = "PingKey";
        public static readonly string PingRequestKey = "PingRequestKey";
        public static readonly string UpdateRequest = "UpdateRequest";

        public static readonly string KeyDivider = "1qoMJDMzJsmQK2L8rY7U";
    }
}
