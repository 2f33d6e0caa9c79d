/*
 * Routes keyed messages from the Wear device to replies sent by AndroidWearSyncManager. Login
 * requests get login information and ping requests get a ping, and each also refreshes the
 * manager's connection timestamp. Data maps are only logged.
 */
using Android.Gms.Wearable;
using galsarex.android.shared.BluetoothSync;
using System;
using common.Core;
using Newtonsoft.Json;
using galsarex.Core;
using Android.Graphics;

namespace galsarex.android.Main.AndroidWearSync 
{
    internal class AndroidWearSyncReceiver : IBluetoothSyncReceiver
    {
        private readonly AndroidWearSyncManager manager;

        public AndroidWearSyncReceiver(AndroidWearSyncManager manager)
        {
            this.manager = manager;
        }

        public void OnDataMapReceived(DataMap dataMap)
        {
            Console.WriteLine("AndroidWearSyncReceiver - OnDataMapReceived");
            Console.WriteLine("AndroidWearSyncReceiver - OnDataMapReceived" + dataMap.ToString());
        }

        public void OnMessageReceived(string key, string message)
        {
            Console.WriteLine("AndroidWearSyncReceiver - OnMessageReceived " + message);
            // The timestamp is set after the reply call returns, so a send that throws leaves it
            // unchanged. Keys other than these two are only logged.
            if(key.Equals(BluetoothSyncKeys.LoginRequestKey))
            {
                manager.TransferLoginInformation();
                manager.LastConnectionTimeStamp = DateTime.Now;
            }
            else if(key.Equals(BluetoothSyncKeys.PingRequestKey))
            {
                manager.TransferPing();
                manager.LastConnectionTimeStamp = DateTime.Now;
            }
        }

    }

}
