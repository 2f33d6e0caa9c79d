/*
 * Gives shared code one object per device, reached through its abstract members: each platform
 * subclass supplies the schedule, state, question, profile, feedback, alarm, repository and
 * notification managers. The network, login, web API, authentication, subscription and push
 * managers come from static Instance(this) calls instead. Those managers read the repository,
 * profile manager and the other managers back through the device they were handed.
 */
using System;
using common.Core;
using common.Storage;
using common.WebSync;

namespace common
{
    internal abstract class CurrentDevice
    {
        /// <summary>
        /// Read by PushNotificationManager to pick the push destination and to name the device type
        /// sent to the server; nothing here sets it.
        /// </summary>
        public Type type;
        public abstract DaltavioSchedule DaltavioSchedule { get; }
        public abstract ApplicationStateManager ApplicationStateManager { get; }
        public abstract DaltavioQuestionManager DaltavioQuestionManager { get; }
        public abstract ProfileManager ProfileManager { get; }
        public abstract FeedbackManager FeedbackManager { get; }
        public abstract IAlarmManager AlarmManager { get; }
        public abstract IRepository Repository { get; }
        public abstract NotificationManager NotificationManager { get; }

        //Has the same implementation aross platforms.
        public IconPathManager IconPathManager { get { return IconPathManager.Instance(); } }

        public virtual bool IsWatch { get { return false; } }

        /// <summary>
        /// Each get calls Instance(this), but the manager keeps the device from its first call, so
        /// a second CurrentDevice would still get the manager bound to the first one.
        /// </summary>
        public NetworkStatusManager NetworkStatusManager { get { return NetworkStatusManager.Instance(this); } }

        public LoginDeterminerManager LoginDeterminerManager { get { return LoginDeterminerManager.Instance(this); } }

        public WebApiManager WebApiManager { get { return WebApiManager.Instance(this); } }

        public AuthenticationManager AuthenticationManager { get { return AuthenticationManager.Instance(this); } }

        public SubscriptionManager SubscriptionManager { get { return SubscriptionManager.Instance(this); } }

        public PushNotificationManager PushNotificationManager { get { return PushNotificationManager.Instance(this); } }
        /// <summary>
        /// Optional; when null, PushNotificationManager simply skips asking for a fresh device
        /// token.
        /// </summary>
        public PushNotificationManager.DeviceTokenBuilder DeviceTokenBuilder { get; set; }
        public enum Type { iPhone, Android, AppleWatch, WearOS };
    }
}
