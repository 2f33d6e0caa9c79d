using System.Collections.Generic;
using common;
using common.Core;
using common.Storage;

namespace galsarex.Tests
{
    // The device the core tests run on: common's own managers over an in-memory repository.
    class TestDevice : CurrentDevice, IRepository
    {
        public static readonly TestDevice Instance = new TestDevice();
        private readonly Dictionary<string, object> store = new Dictionary<string, object>();

        public override DaltavioSchedule DaltavioSchedule => DaltavioSchedule.Instance(this);
        public override ApplicationStateManager ApplicationStateManager => null;
        public override DaltavioQuestionManager DaltavioQuestionManager => DaltavioQuestionManager.Instance(this);
        public override ProfileManager ProfileManager => ProfileManager.Instance(this);
        public override FeedbackManager FeedbackManager => FeedbackManager.Instance(this);
        public override IAlarmManager AlarmManager => null;
        public override IRepository Repository => this;
        public override NotificationManager NotificationManager => null;

        private T Get<T>(string key, T fallback) => store.TryGetValue(key, out object v) ? (T)v : fallback;

        public void SaveSchedule(List<DaltavioActivity> schedule) => store["schedule"] = schedule;
        public List<DaltavioActivity> LoadSchedule() => Get("schedule", new List<DaltavioActivity>());
        public void SaveFeedbackItems(List<FeedbackItem> feedbackItems) => store["feedback"] = feedbackItems;
        public List<FeedbackItem> LoadFeedbackItems() => Get("feedback", new List<FeedbackItem>());
        public void SaveQuestions(List<DaltavioQuestion> questions) => store["questions"] = questions;
        public List<DaltavioQuestion> LoadQuestions() => Get("questions", new List<DaltavioQuestion>());
        public void SaveProfiles(List<Profile> profiles) => store["profiles"] = profiles;
        public List<Profile> LoadProfiles() => Get("profiles", new List<Profile>());
        public void SaveCurrentProfileID(string currentProfile) => store["profile"] = currentProfile;
        public string LoadCurrentProfileID() => Get<string>("profile", null);
        public void SaveUserEmail(string userEmail) => store["email"] = userEmail;
        public string LoadUserEmail() => Get<string>("email", null);
        public void SaveImageAsBytes(string imageId, byte[] imageAsByteArray) => store["image" + imageId] = imageAsByteArray;
        public byte[] LoadImageAsBytes(string imageId) => Get<byte[]>("image" + imageId, null);
        public bool HasImage(string imageId) => store.ContainsKey("image" + imageId);
        public void SaveSyncID(string syncID) => store["sync"] = syncID;
        public string LoadSyncID() => Get<string>("sync", null);
        public void SaveDeviceToken(string deviceToken) => store["device"] = deviceToken;
        public string LoadDeviceToken() => Get<string>("device", null);
        public void SaveAccessToken(string accessToken) => store["access"] = accessToken;
        public string LoadAccessToken() => Get<string>("access", null);
        public void SaveRefreshToken(string refreshToken) => store["refresh"] = refreshToken;
        public string LoadRefreshToken() => Get<string>("refresh", null);
        public void SaveUserSettings(UserSettings userSettings) => store["settings"] = userSettings;
        public UserSettings LoadUserSettings() => Get("settings", UserSettings.GetDefaultUserSettings());
    }
}
