/*
 * Keeps feedback items recording that an activity was started or ended early, saves them through
 * the device repository and mirrors them in two concurrent dictionaries keyed by activity id for
 * quick lookup. One shared instance is created on the first Instance call, which loads saved items
 * and fills the dictionaries. Add, ClearFeedbackItems and CleanRepository each change the list,
 * keep the dictionaries matching it and write the whole list back. The time getters return a
 * logged early time when one exists and the scheduled time otherwise, and two queries return items
 * not yet flagged as passed to another device or to the backend.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace common.Core
{
    /// <summary>
    /// Both transfer flags start false, so a new item appears in both missed-item queries until its
    /// flags are set.
    /// </summary>
    internal class FeedbackItem
    {

        public enum FeedbackType
        {
            ActivityEarlyStart, ActivityEarlyEnd
        };

        public DateTime Time;
        public FeedbackType Type;
        public string ActivityId;
        public bool CreatedOnPhone;
        public string ProfileId;
        public bool ObtainedByOtherDevice;
        public bool TransferredToBackend;

        public FeedbackItem(DateTime time, FeedbackType type, string activityId, bool createdOnPhone, string profileId)
        {
            Type = type;
            Time = time;
            ActivityId = activityId;
            CreatedOnPhone = createdOnPhone;
            ProfileId = profileId;

            ObtainedByOtherDevice = false;
            TransferredToBackend = false;
        }

    }

    internal class FeedbackManager
    {
        /// <summary>
        /// Set once; later Instance calls return it and ignore their device argument.
        /// </summary>
        private static FeedbackManager instance;
        private CurrentDevice device;
        private List<FeedbackItem> feedbackItems;
        private ConcurrentDictionary<string, FeedbackItem> earlyStartedActivities;
        private ConcurrentDictionary<string, FeedbackItem> earlyEndedActivities;

        private FeedbackManager(CurrentDevice currentDevice)
        {
            // Both the device and its repository must be present, since every load and save goes
            // through device.Repository.
            device = currentDevice ?? throw new ArgumentNullException("currentDevice");

            if (device.Repository == null)
            {
                throw new ArgumentNullException("Repository");
            }

            feedbackItems = device.Repository.LoadFeedbackItems();

            // Convert to concurrent dictionaries
            earlyStartedActivities = new ConcurrentDictionary<string, FeedbackItem>();
            earlyEndedActivities = new ConcurrentDictionary<string, FeedbackItem>();

            // If storage holds several items for one activity and type, all stay in the list but
            // only the first one reaches the dictionary.
            foreach (FeedbackItem item in feedbackItems)
            {
                AddToHashSets(item);
            }
        }

        public static FeedbackManager Instance(CurrentDevice currentDevice)
        {
            if(instance == null)
            {
                instance = new FeedbackManager(currentDevice);
            }
            return instance;
        }

        /// <summary>
        /// The item is always appended, but a second item for the same activity and type leaves the
        /// earlier one in the dictionary, so the time getters keep returning the earlier time. The
        /// whole list is saved on every call.
        /// </summary>
        public void Add(FeedbackItem item)
        {
            AddToHashSets(item);
            feedbackItems.Add(item);

            device.Repository.SaveFeedbackItems(feedbackItems);
        }

        public void ClearFeedbackItems()
        {
            // The early start and end dictionaries are emptied with the list.
            feedbackItems = new List<FeedbackItem>();
            earlyStartedActivities.Clear();
            earlyEndedActivities.Clear();
            Persist();
        }

        public void Persist()
        {
            device.Repository.SaveFeedbackItems(feedbackItems);
        }

        private void AddToHashSets(FeedbackItem item)
        {
            // Each activity is represented only once per type; the first item added is kept
            if (item.Type.Equals(FeedbackItem.FeedbackType.ActivityEarlyStart))
            {
                earlyStartedActivities.TryAdd(item.ActivityId, item);
            }
            else if (item.Type.Equals(FeedbackItem.FeedbackType.ActivityEarlyEnd))
            {
                earlyEndedActivities.TryAdd(item.ActivityId, item);
            }
        }

        public bool IsActivityEarlyStarted(DaltavioActivity activity)
        {
            return earlyStartedActivities.ContainsKey(activity.ActivityId);
        }

        public bool IsActivityEarlyEnded(DaltavioActivity activity)
        {
            return earlyEndedActivities.ContainsKey(activity.ActivityId);
        }

        /**
         * If the activity has been started early, return the log time
         */
        public DateTime GetActivityStartTime(DaltavioActivity activity)
        {
            // Example: an activity scheduled for 10:00 with an early start logged at 09:50 returns
            // 09:50; without such an item it returns 10:00.
            if (earlyStartedActivities.ContainsKey(activity.ActivityId))
            {
                return earlyStartedActivities[activity.ActivityId].Time;
            }
            return activity.StartTime;
        }

        /**
         * If the activity has been ended early, return the log time
         */
        public DateTime GetActivityEndTime(DaltavioActivity activity)
        {
            if (earlyEndedActivities.ContainsKey(activity.ActivityId))
            {
                return earlyEndedActivities[activity.ActivityId].Time;
            }
            return activity.EndTime;
        }

        /// <summary>
        /// Returns a new list holding the same item objects, so setting a flag on a returned item
        /// changes the stored item; Persist is needed to save that change.
        /// </summary>
        public List<FeedbackItem> GetItemsMissedByOtherDevice()
        {
            List<FeedbackItem> returnArray = new List<FeedbackItem>();
            foreach (FeedbackItem item in feedbackItems)
            {
                if (!item.ObtainedByOtherDevice)
                {
                    returnArray.Add(item);
                }
            }
            return returnArray;
        }

        public List<FeedbackItem> GetItemsMissedByBackend()
        {
            List<FeedbackItem> returnArray = new List<FeedbackItem>();
            foreach (FeedbackItem item in feedbackItems)
            {
                if (!item.TransferredToBackend)
                {
                    returnArray.Add(item);
                }
            }
            return returnArray;
        }

        /// <summary>
        /// Example: with now at Wednesday 10:01, an item timed Monday 10:00 is dropped because
        /// Monday 10:00 plus two days is before now, while one timed Monday 10:02 is kept.
        /// </summary>
        public void CleanRepository()
        {
            if (feedbackItems == null || feedbackItems.Count == 0)
                return;

            DateTime now = DateTime.Now;
            List<FeedbackItem> keptItems = new List<FeedbackItem>();
            foreach (FeedbackItem item in feedbackItems)
            {
                // Items older than two days are dropped from the list, storage and the lookup
                // dictionaries.
                if (item.Time.AddDays(2) < now)
                    continue;
                keptItems.Add(item);
            }
            // Nothing is rebuilt or written when no item was dropped.
            if (feedbackItems.Count != keptItems.Count)
            {
                Console.WriteLine("FeedbackManager - Cleaned " + (feedbackItems.Count - keptItems.Count) + " items. The manager now holds " + keptItems.Count + " items");
                feedbackItems = keptItems;
                // The dictionaries are rebuilt from the kept items because a dropped item may be
                // the one a dictionary holds, and a kept item for the same activity must then take
                // its place.
                earlyStartedActivities.Clear();
                earlyEndedActivities.Clear();
                foreach (FeedbackItem item in feedbackItems)
                {
                    AddToHashSets(item);
                }
                Persist();
            }
        }
    }
}
