// Stand-in for Google Play services' types the head calls (Xamarin.GooglePlayServices.Base, .Gcm,
// .Iid, .Wearable): Play services are available, InstanceID hands out a generated push token, and
// no watch is connected unless a test pairs one (Watch.Connect), so by default the node list is
// empty and messages reach no one.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Gms.Common.Apis;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;
        public bool IsUserResolvableError(int errorCode) => false;
        public string GetErrorString(int errorCode) => errorCode.ToString();
    }
}

namespace Android.Gms.Common.Apis
{
    public class Api : Java.Lang.Object { }

    public interface IResult : IJavaObject { }

    public interface IResultCallback : IJavaObject
    {
        void OnResult(Java.Lang.Object result);
    }

    public class Statuses : Java.Lang.Object
    {
        public bool IsSuccess { get; internal set; }
    }

    public class PendingResult : Java.Lang.Object
    {
        readonly Java.Lang.Object result;

        internal PendingResult(Java.Lang.Object result)
        {
            this.result = result;
        }

        /// <summary>
        /// Await returns at once, with a result fixed when the call was made; the real one blocks
        /// until the operation completes.
        /// </summary>
        public Java.Lang.Object Await() => result;
    }

    public static class IPendingResultExtensions
    {
        public static TaskAwaiter<IResult> GetAwaiter(this PendingResult self)
        {
            return Task.FromResult((IResult)self.Await()).GetAwaiter();
        }
    }

    public class GoogleApiClient : Java.Lang.Object
    {
        IConnectionCallbacks callbacks;

        public bool IsConnected { get; private set; }

        // It connects at once, so it is never in between.
        public bool IsConnecting => false;

        // Connects at once; the callbacks hear of it on the main thread.
        public void Connect()
        {
            IsConnected = true;
            Looper.MainLooper.Post(() => callbacks?.OnConnected(null));
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public interface IConnectionCallbacks : IJavaObject
        {
            void OnConnected(Bundle connectionHint);
            void OnConnectionSuspended(int cause);
        }

        public interface IOnConnectionFailedListener : IJavaObject
        {
            void OnConnectionFailed(Android.Gms.Common.ConnectionResult result);
        }

        public class Builder : Java.Lang.Object
        {
            readonly GoogleApiClient client = new GoogleApiClient();

            public Builder(Context context) { }

            public Builder AddApi(Api api) => this;
            public Builder AddOnConnectionFailedListener(IOnConnectionFailedListener listener) => this;

            public Builder AddConnectionCallbacks(IConnectionCallbacks listener)
            {
                client.callbacks = listener;
                return this;
            }

            public GoogleApiClient Build() => client;
        }
    }
}

namespace Android.Gms.Gcm
{
    public abstract class GcmListenerService : Service
    {
        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnMessageReceived(string from, Bundle data) { }
    }

    public class GcmPubSub : Java.Lang.Object
    {
        public static GcmPubSub GetInstance(Context context) => new GcmPubSub();

        /// <summary>
        /// Subscribing does nothing here; the real call contacts the GCM server, blocks, and throws
        /// an IOException when it fails.
        /// </summary>
        public void Subscribe(string registrationToken, string topic, Bundle extras) { }
    }

    public static class GoogleCloudMessaging
    {
        public const string InstanceIdScope = "GCM";
    }
}

namespace Android.Gms.Iid
{
    public class InstanceID : Java.Lang.Object
    {
        public static InstanceID GetInstance(Context context) => new InstanceID();

        public string GetToken(string authorizedEntity, string scope, Bundle extras)
        {
            // A new token is made on every call; the real InstanceID keeps returning the same
            // token until it is refreshed, so code that compares tokens sees a change each time
            // here.
            return "stand-in-token-" + Guid.NewGuid().ToString("N");
        }
    }

    public abstract class InstanceIDListenerService : Service
    {
        public override IBinder OnBind(Intent intent) => null;
        public virtual void OnTokenRefresh() { }
    }
}

namespace Android.Gms.Wearable
{
    public class DataMap : Java.Lang.Object { }

    public interface IDataItem : IJavaObject
    {
        Android.Net.Uri Uri { get; }
    }

    public interface IDataEvent : IJavaObject
    {
        int Type { get; }
        IDataItem DataItem { get; }
    }

    public static class DataEvent
    {
        public const int TypeChanged = 1;
    }

    public class DataEventBuffer : Java.Lang.Object
    {
        public int Count => 0;
        public Java.Lang.Object Get(int index) => throw new IndexOutOfRangeException();
    }

    public class DataMapItem : Java.Lang.Object
    {
        /// <summary>
        /// The data item is ignored and the map is always empty.
        /// </summary>
        public static DataMapItem FromDataItem(IDataItem dataItem) => new DataMapItem();

        public DataMap DataMap { get; } = new DataMap();
    }

    public interface IMessageEvent : IJavaObject
    {
        byte[] GetData();
    }

    public interface INode : IJavaObject
    {
        string DisplayName { get; }
        string Id { get; }
        bool IsNearby { get; }
    }

    public interface IMessageApiMessageListener : IJavaObject
    {
        void OnMessageReceived(IMessageEvent messageEvent);
    }

    public interface IDataApiDataListener : IJavaObject
    {
        void OnDataChanged(DataEventBuffer dataEvents);
    }

    public interface IMessageApiSendMessageResult : IResult
    {
        Statuses Status { get; }
    }

    public interface INodeApiGetConnectedNodesResult : IResult
    {
        IList<INode> Nodes { get; }
    }

    public interface IMessageApi
    {
        PendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener);
        PendingResult RemoveListener(GoogleApiClient client, IMessageApiMessageListener listener);
        PendingResult SendMessage(GoogleApiClient client, string nodeId, string path, byte[] data);
    }

    public interface IDataApi
    {
        PendingResult AddListener(GoogleApiClient client, IDataApiDataListener listener);
        PendingResult RemoveListener(GoogleApiClient client, IDataApiDataListener listener);
    }

    public interface INodeApi
    {
        PendingResult GetConnectedNodes(GoogleApiClient client);
    }

    public static class WearableClass
    {
        static readonly DataLayer layer = new DataLayer();

        public static Api API { get; } = new Api();
        public static IMessageApi MessageApi => layer;
        public static IDataApi DataApi => layer;
        public static INodeApi NodeApi => layer;

        // The wearable data layer: the connected nodes are the watches a test paired; a message sent
        // to one of them reaches it, one sent to any other node fails. Data listeners never hear
        // anything.
        class DataLayer : Java.Lang.Object, IMessageApi, IDataApi, INodeApi
        {
            readonly Statuses status = new Statuses();

            public PendingResult AddListener(GoogleApiClient client, IMessageApiMessageListener listener)
            {
                lock (Watch.Listeners) Watch.Listeners.Add(listener);
                return new PendingResult(status);
            }

            public PendingResult RemoveListener(GoogleApiClient client, IMessageApiMessageListener listener)
            {
                lock (Watch.Listeners) Watch.Listeners.Remove(listener);
                return new PendingResult(status);
            }

            public PendingResult AddListener(GoogleApiClient client, IDataApiDataListener listener) => new PendingResult(status);
            public PendingResult RemoveListener(GoogleApiClient client, IDataApiDataListener listener) => new PendingResult(status);

            public PendingResult SendMessage(GoogleApiClient client, string nodeId, string path, byte[] data)
            {
                Watch watch;
                lock (Watch.Connected) watch = Watch.Connected.Find(w => w.Id == nodeId);
                watch?.Received.Add(data);
                // The path is dropped and the watch keeps only the bytes; a real MessageEvent also
                // carries the path and the sender node. Success only means that a paired watch has
                // this id.
                return new PendingResult(new Result { Status = new Statuses { IsSuccess = watch != null } });
            }

            public PendingResult GetConnectedNodes(GoogleApiClient client)
            {
                lock (Watch.Connected) return new PendingResult(new Result { Nodes = new List<INode>(Watch.Connected) });
            }
        }

        class Result : Java.Lang.Object, INodeApiGetConnectedNodesResult, IMessageApiSendMessageResult
        {
            public IList<INode> Nodes { get; set; }
            public Statuses Status { get; set; }
        }
    }

    // A paired watch, played by a test: while connected it is one of the phone's nodes, keeps each
    // message the app sends it in Received, and sends messages to the app's message listeners.
    public class Watch : Java.Lang.Object, INode
    {
        internal static readonly List<Watch> Connected = new List<Watch>();
        internal static readonly List<IMessageApiMessageListener> Listeners = new List<IMessageApiMessageListener>();

        public readonly BlockingCollection<byte[]> Received = new BlockingCollection<byte[]>();

        public string DisplayName { get; private set; }
        public string Id { get; } = Guid.NewGuid().ToString("N").Substring(0, 8);
        public bool IsNearby => true;

        public static Watch Connect(string displayName)
        {
            Watch watch = new Watch { DisplayName = displayName };
            lock (Connected) Connected.Add(watch);
            return watch;
        }

        public void Disconnect()
        {
            lock (Connected) Connected.Remove(this);
        }

        // Delivered on the app's main thread, as the listeners of a GoogleApiClient are.
        public void SendMessage(byte[] data)
        {
            List<IMessageApiMessageListener> listeners;
            lock (Listeners) listeners = new List<IMessageApiMessageListener>(Listeners);
            foreach (IMessageApiMessageListener listener in listeners)
            {
                Looper.MainLooper.Post(() => listener.OnMessageReceived(new MessageEvent { data = data }));
            }
        }

        class MessageEvent : Java.Lang.Object, IMessageEvent
        {
            internal byte[] data;

            public byte[] GetData() => data;
        }
    }
}
