/*
 * Links the phone to a Wear device through a BluetoothSyncManager. It sends keyed messages out,
 * and the AndroidWearSyncReceiver built in the constructor calls back into it when the watch asks
 * for login data or a ping. Replies are built from the phone's repository and profile manager, and
 * LastConnectionTimeStamp records when the watch last made such a request.
 */
using System;
using System.Collections.Generic;
using common.Core;
using galsarex.android.shared.BluetoothSync;
using galsarex.WatchSync;
using Android.Content;
using Java.Lang;
using Newtonsoft.Json;

namespace galsarex.android.Main.AndroidWearSync
{
    class AndroidWearSyncManager : WatchSyncManager
    {

        public BluetoothSyncManager bluetoothSyncManager;
        /// <summary>
        /// Stays at DateTime.MinValue until the receiver handles a login or ping request, so
        /// MinValue means no request has been seen yet.
        /// </summary>
        public DateTime LastConnectionTimeStamp = DateTime.MinValue;

        public AndroidWearSyncManager(Context context)
        {
            // The receiver gets this instance so its callbacks can reply through the same
            // BluetoothSyncManager and update LastConnectionTimeStamp.
            this.bluetoothSyncManager = new BluetoothSyncManager(context, new AndroidWearSyncReceiver(this));
        }


        public override void ActivateWatchSync()
        {}

        public override WatchConnectionInfo GetConnectionStatus()
        {
            return new WatchConnectionInfo(); 
        }

        public void OnResult(Java.Lang.Object result)
        {}

        public override void TransferAllToWatch()
        {
            // Sends only the UpdateRequest key with fixed text, and no schedule data is serialized
            // here.
            bluetoothSyncManager.SendMessage(BluetoothSyncKeys.UpdateRequest, "default message");
        }

        public override void TransferFeedbackItems(List<FeedbackItem> feedbackItems)
        {}

        public void TransferLoginInformation()
        {
            // The tokens come from the repository and the profile from ProfileManager. The object
            // is then serialized to JSON and sent under LoginInfoKey.
            LoginInformation info = new LoginInformation();
            info.AccessToken = Phone.Instance.Repository.LoadAccessToken();
            info.RefreshToken = Phone.Instance.Repository.LoadRefreshToken();
            info.CurrentProfile = Phone.Instance.ProfileManager.GetCurrentProfile();
            string loginInformationJson = LoginInformation.LoginInformationToJson(info);
            Console.WriteLine("AndroidWearSyncManager - Transferring LoginInformation to the Wear");
            bluetoothSyncManager.SendMessage(BluetoothSyncKeys.LoginInfoKey, loginInformationJson);
        }

        public void TransferPing() 
        {
            Console.WriteLine("AndroidWearSyncManager - Transferring Ping to the Wear ");
            bluetoothSyncManager.SendMessage(BluetoothSyncKeys.PingKey, "default message");
        }

    }
}
