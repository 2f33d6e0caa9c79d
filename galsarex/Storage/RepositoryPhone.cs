/*
 * Persists the phone app's data as strings under fixed keys, mostly through Storage.Save, Load and
 * Clear, as an implementation of common.Storage.IRepository. Lists become JSON on save and are
 * read back with a fallback when nothing is stored: an empty list, an empty string,
 * DateTime.MinValue or default settings. Tokens go to Phone.Instance.SecureSettings, images to
 * Phone.Instance.FileSystemCache as files, and the icon list straight into
 * Application.Current.Properties. One lazily created instance is shared, and schedule, feedback
 * and question access each serialize on their own static lock.
 */
using System;
using System.Collections.Generic;
using common.Core;
using common.Tools;
using JsonConvert = Newtonsoft.Json.JsonConvert;
using Xamarin.Forms;

namespace galsarex.Storage
{
    internal class RepositoryPhone : common.Storage.IRepository
    {
        /// <summary>
        /// One static lock per guarded key, so two accesses to the schedule, the feedback items or
        /// the questions never overlap, while the three keys don't block each other; the remaining
        /// keys are read and written without a lock.
        /// </summary>
        private static readonly Object LockSchedule = new Object();
        private static readonly Object LockFeedback = new Object();
        private static readonly Object LockQuestion = new Object();

        /// <summary>
        /// Storage key names; renaming one leaves data saved under the old name unread.
        /// </summary>
        private readonly string KeySchedule = "KeySchedule";
        private readonly string KeyFeedbackItems = "KeyFeedbackItems";
        private readonly string KeyQuestions = "KeyQuestions";
        private readonly string KeyProfiles = "KeyProfiles";
        private readonly string KeyCurrentProfileID = "KeyCurrentProfileID";
        private readonly string KeySyncID = "KeySyncID";
        private readonly string KeyIconSettingsUpdateToken = "KeyIconSettingsUpdateToken";
        private readonly string KeyIconCategories = "KeyIconCategories";
        private readonly string KeyUserEmail = "KeyUserEmail";
        private readonly string KeyLastSuccessfullWatchSync = "KeyLastSuccessfullWatchSync";
        private readonly string KeyUserSettings = "KeyUserSettings";
        private readonly string KeyUserIcons = "KeyUserIcons";

        /// <summary>
        /// Private, so the only way in is Instance; the constructor also records itself as the
        /// shared instance.
        /// </summary>
        private RepositoryPhone()
        {
            instance = this;
        }

        private static RepositoryPhone instance;

        /// <summary>
        /// Created on first read and returned unchanged on every later read.
        /// </summary>
        public static RepositoryPhone Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RepositoryPhone();
                }

                return instance;
            }
        }

        public void ClearSchedule()
        {
            // Removes KeySchedule directly from Application.Current.Properties, without taking
            // LockSchedule.
            Application.Current.Properties.Remove(KeySchedule);
        }


        public void SaveSchedule(List<DaltavioActivity> schedule)
        {
            // JsonConverter.ScheduleToJson produces the string form that LoadSchedule later hands
            // back to JsonConverter.JsonToSchedule.
            SaveSchedule(JsonConverter.ScheduleToJson(schedule));
        }

        public void SaveSchedule(string jsonSchedule)
        {
            lock (LockSchedule)
            {
                Storage.Save(KeySchedule, jsonSchedule);
            }
        }

        public List<DaltavioActivity> LoadSchedule()
        {
            lock (LockSchedule)
            {
                // A null from Load means no schedule has been saved; the empty list below is then
                // built after the lock is released.
                var jsonSchedule = Storage.Load(KeySchedule);
                if (jsonSchedule != null)
                {
                    Console.WriteLine("RepositoryPhone - Loading previous schedule");
                    return JsonConverter.JsonToSchedule(jsonSchedule);
                }
            }

            Console.WriteLine("RepositoryPhone - No schedule was stored");
            return new List<DaltavioActivity>();
        }


        public void SaveFeedbackItems(List<FeedbackItem> feedbackItems)
        {
            SaveFeedbackItems(JsonConvert.SerializeObject(feedbackItems));
        }

        /// <summary>
        /// Private, so callers can store feedback only as a typed list, unlike the schedule, whose
        /// string overload is public.
        /// </summary>
        private void SaveFeedbackItems(string jsonFeedbackItems)
        {
            lock (LockFeedback)
            {
                Storage.Save(KeyFeedbackItems, jsonFeedbackItems);
            }
        }

        public List<FeedbackItem> LoadFeedbackItems()
        {
            lock (LockFeedback)
            {
                var jsonFeedbackItems = Storage.Load(KeyFeedbackItems);
                if (jsonFeedbackItems != null)
                {
                    return JsonConvert.DeserializeObject<List<FeedbackItem>>(jsonFeedbackItems);
                }
            }

            return new List<FeedbackItem>();
        }


        public void SaveQuestions(List<DaltavioQuestion> questions)
        {
            SaveQuestions(JsonConvert.SerializeObject(questions));
        }

        private void SaveQuestions(string jsonQuestions)
        {
            lock (LockQuestion)
            {
                Storage.Save(KeyQuestions, jsonQuestions);
            }
        }

        public List<DaltavioQuestion> LoadQuestions()
        {
            lock (LockQuestion)
            {
                var jsonQuestions = Storage.Load(KeyQuestions);
                if (jsonQuestions != null)
                {
                    return JsonConvert.DeserializeObject<List<DaltavioQuestion>>(jsonQuestions);
                }
            }

            return new List<DaltavioQuestion>();
        }

        public void SaveProfiles(List<Profile> profiles)
        {
            var jsonProfiles = "[";
            // Once an element has been written, the next element is preceded by a comma. Two
            // profiles give "[{...},{...}]" and an empty list gives "[]".
            var elementWritten = false;
            foreach (var profile in profiles)
            {
                if (elementWritten)
                {
                    jsonProfiles += ",";
                }

                jsonProfiles += "{";

                // Only ProfileId and ProfileName are written; LoadProfiles reads them back with
                // Newtonsoft, so these keys must keep matching Profile's property names for the
                // values to come back.
                jsonProfiles += JsonConverter.SerializeString("ProfileId", profile.ProfileId) + ",";
                jsonProfiles += JsonConverter.SerializeString("ProfileName", profile.ProfileName);

                jsonProfiles += "}";
                elementWritten = true;
            }

            jsonProfiles += "]";

            SaveProfiles(jsonProfiles);
        }

        /// <summary>
        /// Stores the string as given; LoadProfiles parses it as a JSON array of Profile, so
        /// callers of this overload must pass that shape.
        /// </summary>
        public void SaveProfiles(string jsonProfiles)
        {
            Storage.Save(KeyProfiles, jsonProfiles);
        }

        public List<Profile> LoadProfiles()
        {
            var jsonProfiles = Storage.Load(KeyProfiles);
            if (jsonProfiles != null)
            {
                return JsonConvert.DeserializeObject<List<Profile>>(jsonProfiles);
            }
            return new List<Profile>();
        }


        public void ClearProfiles()
        {
            Storage.Clear(KeyProfiles);
        }

        public void SaveCurrentProfileID(string currentProfileId)
        {
            Storage.Save(KeyCurrentProfileID, currentProfileId);
        }

        public void ClearCurrentProfileId()
        {
            Storage.Clear(KeyCurrentProfileID);
        }

        public String LoadCurrentProfileID()
        {
            // Returns whatever Load gives for a missing key, with no fallback, unlike LoadSyncID
            // and LoadIconSettingsUpdateToken, which pass a default.
            return Storage.Load(KeyCurrentProfileID);
        }

        

        public void SaveIconSettingsUpdateToken(string updateToken)
        {
            Storage.Save(KeyIconSettingsUpdateToken, updateToken);
        }

        public string LoadIconSettingsUpdateToken()
        {
            return Storage.Load(KeyIconSettingsUpdateToken, "");
        }

        public void SaveIconCategories(List<UI.IconNavigation.IconCategory> iconCategories)
        {
            Storage.Save(KeyIconCategories, JsonConvert.SerializeObject(iconCategories));
        }

        public List<UI.IconNavigation.IconCategory> LoadIconCategories()
        {
            // With "[]" as the fallback, a key with no stored value deserializes to an empty list
            // rather than null.
            return JsonConvert.DeserializeObject<List<UI.IconNavigation.IconCategory>>(
                Storage.Load(KeyIconCategories, "[]"));
        }

        public void SaveSyncID(string syncID)
        {
            Storage.Save(KeySyncID, syncID);
        }

        public string LoadSyncID()
        {
            return Storage.Load(KeySyncID, "");
        }

        /// <summary>
        /// Images are files in FileSystemCache named by id plus ".png": id "a1" is written to and
        /// read from "a1.png". When the cache is null the bytes are dropped with only a log line.
        /// </summary>
        public void SaveImageAsBytes(string imageId, byte[] imageAsByteArray)
        {
            if (Phone.Instance.FileSystemCache == null)
            {
                Console.WriteLine("RepositoryPhone - >> ERROR << - Failed to Save Image as FileSystemCache is null");
                return;
            }

            Phone.Instance.FileSystemCache.WriteBytes(imageId + ".png", imageAsByteArray);
        }

        public byte[] LoadImageAsBytes(string imageId)
        {
            // Null and empty ids return null at once; any other id goes through HasImage, which
            // also covers a null cache, so null here means no id, no cache or no file.
            if (imageId == null || imageId == "")
            {
                return null;
            }
            if (HasImage(imageId))
            {
                return Phone.Instance.FileSystemCache.ReadBytes(imageId + ".png");
            }
            return null;
        }

        public bool HasImage(string imageId)
        {
            if (Phone.Instance.FileSystemCache == null)
            {
                Console.WriteLine("RepositoryPhone - >> ERROR << - FileSystemCache was null during HasImage called");
                return false;
            }
            // Without this check a null id would test for a file named ".png", since C# string
            // concatenation treats null as empty.
            if (imageId == null)
            {
                Console.WriteLine("RepositoryPhone - >> ERROR << - HasImage was called with imageId = null");
                return false;
            }
            return Phone.Instance.FileSystemCache.Exists(imageId + ".png");
        }

        /// <summary>
        /// Shared log line for methods that find Application.Current null, meaning storage was used
        /// before the app was set up.
        /// </summary>
        private void PrintErrorMessage(string method)
        {
            Console.WriteLine("RepositoryPhone - >> Error in " + method +
                              " <<  Application.Current == null. The app attempted to load/save internally before the app was proeprly initialized");
        }

        /// <summary>
        /// Tokens bypass Storage and go to SecureSettings, whose methods these six wrappers call
        /// one to one.
        /// </summary>
        public void SaveDeviceToken(string deviceToken)
        {
            Phone.Instance.SecureSettings.SaveDeviceToken(deviceToken);
        }

        public string LoadDeviceToken()
        {
            return Phone.Instance.SecureSettings.GetDeviceToken();
        }

        public void SaveAccessToken(string accessToken)
        {
            Phone.Instance.SecureSettings.SaveAccessToken(accessToken);
        }

        public string LoadAccessToken()
        {
            return Phone.Instance.SecureSettings.LoadAccessToken();
        }

        public void SaveRefreshToken(string refreshToken)
        {
            Phone.Instance.SecureSettings.SaveRefreshToken(refreshToken);
        }

        public string LoadRefreshToken()
        {
            return Phone.Instance.SecureSettings.LoadRefreshToken();
        }

        public void SaveUserEmail(string userEmail)
        {
            Storage.Save(KeyUserEmail, userEmail);
        }

        public string LoadUserEmail()
        {
            return Storage.Load(KeyUserEmail);
        }

        public void SaveLastSuccessfullWatchSync(DateTime dateTime)
        {
            // Stored as text through TimeFormatter; LoadLastSuccessfullWatchSync parses it back
            // with TimeFormatter.StringToDateTime, so both sides must agree on the format.
            Storage.Save(KeyLastSuccessfullWatchSync, TimeFormatter.DateTimeToString(dateTime));
        }

        public DateTime LoadLastSuccessfullWatchSync()
        {
            var timeAsString = Storage.Load(KeyLastSuccessfullWatchSync);
            // DateTime.MinValue is returned both when nothing is stored and when the stored text
            // fails to parse, so either case reads as the earliest possible sync time.
            if (timeAsString == null)
            {
                return DateTime.MinValue;
            }
            try
            {
                return TimeFormatter.StringToDateTime(timeAsString);
            }
            catch
            {
                Console.WriteLine("RepositoryPhone - >> ERROR << - LoadLastSuccessfullWatchSync failed. String '" + timeAsString + "', was not recognized as a DateTime format. Returning DateTime.MinValue instead");
                return DateTime.MinValue;
            }
        }

        public void SaveUserSettings(common.Storage.UserSettings userSettings)
        {
            Storage.Save(KeyUserSettings, JsonConvert.SerializeObject(userSettings));
        }

        public common.Storage.UserSettings LoadUserSettings()
        {
            string userSettingsAsJson = Storage.Load(KeyUserSettings);
            // On first load the defaults are saved as well as returned, so later loads find a
            // stored value; a stored string that fails to parse gets the defaults without saving
            // them, so it fails again next time.
            if (userSettingsAsJson == null)
            {
                var defaultSettings = common.Storage.UserSettings.GetDefaultUserSettings();
                SaveUserSettings(defaultSettings);
                return defaultSettings;
            }
            try
            {
                return JsonConvert.DeserializeObject<common.Storage.UserSettings>(userSettingsAsJson);
            }
            catch (Exception e)
            {
                Console.WriteLine("RepositoryPhone - >> ERROR << - Failed to json convert user settings. String was " + userSettingsAsJson + " and exception was " + e);
                return common.Storage.UserSettings.GetDefaultUserSettings();
            }
        }

        public void SaveAllDaltavioIcons(List<DaltavioIcon> daltavioIcons)
        {
            if (Application.Current == null)
            {
                PrintErrorMessage("SaveAllDaltavioIcons");
                return;
            }

            var jsonDaltavioIcons = JsonConvert.SerializeObject(daltavioIcons);
            // IDictionary.Add throws on a key that already exists, so any previous value is
            // removed first, which turns the save into a replace.
            if (Application.Current.Properties.ContainsKey(KeyUserIcons))
            {
                Application.Current.Properties.Remove(KeyUserIcons);
            }
            Console.WriteLine("RepositroyPhone - saving daltavioIcons , " + jsonDaltavioIcons);
            Application.Current.Properties.Add(KeyUserIcons, jsonDaltavioIcons);
        }

        public List<DaltavioIcon> LoadAllDaltavioIcons()
        {
            // Reads the same Properties entry that SaveAllDaltavioIcons writes; with no entry the
            // result is an empty list.
            if (Application.Current.Properties.ContainsKey(KeyUserIcons))
            {
                var daltavioIconsAsJson = Application.Current.Properties[KeyUserIcons] as string;
                return JsonConvert.DeserializeObject<List<DaltavioIcon>>(daltavioIconsAsJson);
            }

            return new List<DaltavioIcon>();
        }
    }
}
