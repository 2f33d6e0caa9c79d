/*
 * Exchanges messages and data items with connected wearable nodes through the Play services
 * Wearable API. The constructor builds a GoogleApiClient and starts connecting through Resume, and
 * Pause disconnects and removes the listeners. SendMessage joins the key and the text with
 * KeyDivider and sends the result to every connected node on a background task. Incoming messages
 * are split back and passed to the IBluetoothSyncReceiver and the MessageReceived event, and
 * changed data items on the "/communicator" path go to the receiver and DataReceived.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.Runtime;
using Java.Lang;
using galsarex.Core;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using String = System.String;
using Android.Gms.Common;
using System.Threading.Tasks;
using IResultCallback = Android.Gms.Common.Apis.IResultCallback;
using System.Runtime.CompilerServices;
using Android.OS;
using Android.App;

namespace galsarex.android.shared.BluetoothSync
{
    [Service]
    [IntentFilter(new[] { "com.google.android.gms.wearable.DATA_CHANGED" })]
    class BluetoothSyncManager : Java.Lang.Object, IMessageApiMessageListener, IDataApiDataListener
    {
        // Both events start with empty handlers, so Invoke works even when nothing has subscribed.
        public event Action<string> MessageReceived = (a) => { };
        public event Action<DataMap> DataReceived = (a) => { };

        private readonly GoogleApiClient client;

        IBluetoothSyncReceiver receiver;
        // The same path is used for outgoing messages and for filtering incoming data items.
        const string path = "/communicator";

        public BluetoothSyncManager(Context context, IBluetoothSyncReceiver receiver)
        {
            client = new GoogleApiClient.Builder(context)
                .AddApi(WearableClass.API)
                .AddConnectionCallbacks(new CustomConnectionCallBacks())
                .AddOnConnectionFailedListener(new CustomOnConnectionFailedListener())
                .Build();

            this.receiver = receiver;

            // Connecting starts right away, and the listeners are attached before the connection
            // completes.
            Resume();
        }

        // Only connects and adds listeners when not yet connected or connecting, so repeated calls
        // do not register the same listener twice.
        public void Resume()
        {
            if (!client.IsConnected && !client.IsConnecting)
            {
                client.Connect();

                // Need to reattach the event listeners on resume
                WearableClass.MessageApi.AddListener(client, this);
                WearableClass.DataApi.AddListener(client, this);
            }
        }

        // Acts only when the client is already connected; while it is still connecting, the
        // listeners stay attached.
        public void Pause()
        {
            if (client != null && client.IsConnected)
            {
                client.Disconnect();

                WearableClass.MessageApi.RemoveListener(client, this);
                WearableClass.DataApi.RemoveListener(client, this);
            }
        }

        // Example: key "PingKey" and message "x" are sent as "PingKey", then KeyDivider, then "x".
        // Both ends use Encoding.Default, so the bytes map back to the same string when this class
        // receives them.
        public void SendMessage(string key, string message)
        {
            Resume();
            string stringTransfered = key + BluetoothSyncKeys.KeyDivider + message;

            Task.Run(() => {
                try
                {
                    var nodes = Nodes();
                    Console.WriteLine("BluetoothSyncManager - Detecting " + nodes.Count + " bound nodes");
                    foreach (var node in nodes)
                    {
                        Console.WriteLine("Communicator - " + node.DisplayName + "  " + node.Id + "   " + node.IsNearby);

                        byte[] data = System.Text.Encoding.Default.GetBytes(stringTransfered);
                        // Await blocks this pool thread until each send returns, so nodes are sent
                        // to one after another, and an exception for one node skips the nodes
                        // after it.
                        Java.Lang.Object result = WearableClass.MessageApi.SendMessage(client, node.Id, path, data).Await();

                        var suc = result.JavaCast<IMessageApiSendMessageResult>().Status.IsSuccess ? "Ok." : "Failed!";
                        System.Console.WriteLine($"Communicator: Sending message with key {key}... {suc}");
                    }
                }
                catch (System.Exception ex)
                {
                    Console.WriteLine("Nodes size is start with exception " + ex);
                    Console.WriteLine("Nodes size is end");
                }
            });

          
        }

        // The text must split into exactly two parts. If the divider is missing or appears again
        // inside the message, the raw string goes only to MessageReceived and the receiver is not
        // called.
        public void OnMessageReceived(IMessageEvent messageEvent)
        {
            String messageReceived = System.Text.Encoding.Default.GetString(messageEvent.GetData());

            // The key should be followed by the KeyDivider string, to make sure the message has the right key associated
            string[] keyAndMessage = messageReceived.Split(new string[] { BluetoothSyncKeys.KeyDivider }, StringSplitOptions.None);

            if (keyAndMessage.Length != 2)
            {
                System.Console.WriteLine("BluetoothSyncManager - >> ERROR << - Failed to split the transfered string into a key and message");
                MessageReceived.Invoke(messageReceived);
                return;
            }

            string key = keyAndMessage[0];
            string message = keyAndMessage[1];

            // If there is no KeyDivider, the whole string is the message. The whole string = mesageReceived
            System.Console.WriteLine("BluetoothSyncManager - Received key " + key);

            receiver.OnMessageReceived(key, message);

            // Subscribers get the message text without its key.
            MessageReceived.Invoke(keyAndMessage[1]);
        }

        // Only changed items on the class's path are handled; deletions and other paths are
        // skipped.
        public void OnDataChanged(DataEventBuffer dataEvents)
        {
            System.Console.WriteLine($"Communicator: Data changed ({dataEvents.Count} data events)");

            for (int i = 0; i < dataEvents.Count; i++)
            {
                var dataEvent = dataEvents.Get(i).JavaCast<IDataEvent>();
                if (dataEvent.Type == DataEvent.TypeChanged && dataEvent.DataItem.Uri.Path == path)
                {
                    var dataMap = DataMapItem.FromDataItem(dataEvent.DataItem).DataMap;
                    receiver.OnDataMapReceived(dataMap);
                    DataReceived.Invoke(dataMap);
                }
            }
        }

        // Blocks until Play services answer, so it must run off the main thread, as SendMessage
        // does.
        IList<INode> Nodes()
        {
            var nodes = WearableClass.NodeApi.GetConnectedNodes(client).Await();
            return nodes.JavaCast<INodeApiGetConnectedNodesResult>().Nodes;
        }

        async Task NodesTest()
        {
            Console.WriteLine("Nodes 1");
            try
            {
                IResult result = await WearableClass.NodeApi.GetConnectedNodes(client);
            }
            catch (Exception e)
            {
                Console.WriteLine("Nodes size is start with exception " + e);
                Console.WriteLine("Nodes size is end");
            }

            Console.WriteLine("Nodes 2");
        }

      // Both callbacks only log; Resume asks the client directly about its state and does not rely
      // on these callbacks.
      public  class CustomConnectionCallBacks : Object, GoogleApiClient.IConnectionCallbacks
        {
            public void OnConnected(Bundle connectionHint)
            {
                Console.WriteLine("CustomConnectionCallBacks - OnConnected " + connectionHint);
            }

            public void OnConnectionSuspended(int cause)
            {
                Console.WriteLine("CustomConnectionCallBacks - OnConnectionSuspended with cause key " + cause);
            }
        }

        public class CustomOnConnectionFailedListener : Object, GoogleApiClient.IOnConnectionFailedListener
        {
            public void OnConnectionFailed(ConnectionResult result)
            {
                Console.WriteLine("CustomOnConnectionFailedListener - OnConnectionFailed with result " + result);
            }
        }

        public class ResultCallback : Object, IResultCallback
        {
            public void OnResult(Object result)
            {

            }
        }
    }

}
