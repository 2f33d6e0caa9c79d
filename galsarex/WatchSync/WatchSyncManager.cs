/*
 * Base contract for watch syncing: reading the connection status, turning sync on, sending
 * everything, and sending a list of feedback items.
 */
using System.Collections.Generic;
using common.Core;

namespace galsarex.WatchSync {
    abstract class WatchSyncManager {
        public abstract WatchConnectionInfo GetConnectionStatus();
        public abstract void ActivateWatchSync();
        public abstract void TransferAllToWatch();
        public abstract void TransferFeedbackItems(List<FeedbackItem> feedbackItems);
	}
}
