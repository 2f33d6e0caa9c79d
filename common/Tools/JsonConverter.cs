/*
 * Converts profiles, schedules, feedback items and questions between objects and JSON. Most
 * methods are direct Newtonsoft round trips, but the web readers also parse the same text with
 * System.Json. WebJsonToQuestions deserializes with Newtonsoft and then overwrites the times with
 * values parsed by TimeFormatter. WebJsonToSchedule builds each activity field by field, with
 * missing numbers and flags becoming 0 and false and a default activity schedule used as a
 * fallback. The Serialize helpers hand-build single "key":"value" fragments.
 */
using System;
using System.Collections.Generic;
using System.Json;
using Newtonsoft.Json;
using common.Core;

namespace common.Tools
{
    class JsonConverter
    {
        #region Profilelist conversion

        public static List<Profile> JsonToProfileList(string jsonProfileList)
        {
            //Deserialize json
            return JsonConvert.DeserializeObject<List<Profile>>(jsonProfileList);
        }

        public static string ProfileListToJson(List<Profile> profileList)
        {
            // Serialize and put in a var as a string
            return JsonConvert.SerializeObject(profileList);
        }

        #endregion

        #region Profile conversion

        public static Profile JsonToProfile(string jsonProfile)
        {
            return JsonConvert.DeserializeObject<Profile>(jsonProfile);
        }

        public static string ProfileToJson(Profile profile)
        {
            return JsonConvert.SerializeObject(profile);
        }

        #endregion

        #region Schedule conversion

        public static string ScheduleToJson(List<DaltavioActivity> schedule)
        {
            return JsonConvert.SerializeObject(schedule);
        }

        public static List<DaltavioActivity> JsonToSchedule(string jsonString)
        {
            return JsonConvert.DeserializeObject<List<DaltavioActivity>>(jsonString);
        }
        #endregion

        #region FeedbackItems conversion

        public static string FeedbackItemsToJson(List<FeedbackItem> feedbackItems)
        {
            return JsonConvert.SerializeObject(feedbackItems);
        }

        public static List<FeedbackItem> JsonToFeedbackItems(string jsonString)
        {
            return JsonConvert.DeserializeObject<List<FeedbackItem>>(jsonString);
        }

        #endregion

        #region Question conversion

        /// <summary>
        /// The text is read twice: Newtonsoft fills the objects, then System.Json walks the same
        /// array again so StartTime and EndTime come from TimeFormatter.StringToDateTime rather
        /// than from Newtonsoft's own date handling.
        /// </summary>
        public static List<DaltavioQuestion> WebJsonToQuestions(string jsonString)
        {
            // Null or empty text gives an empty list; text made only of whitespace does not take
            // this path.
            if (jsonString == null || jsonString.Equals(""))
            {
                return new List<DaltavioQuestion>();
            }
            List<DaltavioQuestion> list = JsonConvert.DeserializeObject<List<DaltavioQuestion>>(jsonString);

            // Questions are indexed by QuestionId so the second pass can find each object. A
            // duplicate id makes Dictionary.Add throw ArgumentException, and a null id throws
            // ArgumentNullException.
            Dictionary<string, DaltavioQuestion> dict = new Dictionary<string, DaltavioQuestion>();

            foreach (DaltavioQuestion q in list)
            {
                dict.Add(q.QuestionId, q);
            }

            // Parse the sesstionstarttime to datetime
            JsonValue obj = JsonValue.Parse(jsonString);
            // Each raw element's QuestionId must already be a key in dict, otherwise the indexer
            // throws KeyNotFoundException.
            foreach (JsonValue jsonQuestion in obj)
            {
                string questionId = (string)jsonQuestion["QuestionId"];
                DaltavioQuestion q = dict[questionId];

                q.SetStartTime(TimeFormatter.StringToDateTime((string)jsonQuestion["StartTime"]));
                q.EndTime = TimeFormatter.StringToDateTime((string)jsonQuestion["EndTime"]);

            }

            // The list holds the same objects that were updated through dict, so it already
            // carries the TimeFormatter times.
            return list;
        }

        public static string QuestionsToJson(List<DaltavioQuestion> questions)
        {
            return JsonConvert.SerializeObject(questions);
        }

        /// <summary>
        /// Unlike WebJsonToQuestions, dates here rely on Newtonsoft alone, and empty input is not
        /// special-cased.
        /// </summary>
        public static List<DaltavioQuestion> JsonToQuestions(string jsonString)
        {
            return JsonConvert.DeserializeObject<List<DaltavioQuestion>>(jsonString);
        }



        #endregion

        #region Web conversion

        // /api/profiles/{{profileId}}/activities/searchinclusive
        public static List<DaltavioActivity> WebJsonToSchedule(string jsonString)
        {
            List<DaltavioActivity> webActivityList = new List<DaltavioActivity>();
            
            // Null or empty text gives an empty list.
            if (jsonString == null || jsonString.Equals(""))
            {
                return webActivityList;
            }
            

            JsonValue obj = JsonValue.Parse(jsonString);
            // A top-level array is expected, and each element is read as one activity object.
            foreach (JsonValue jsonActivity in obj)
            {
                DaltavioActivity webActivity = new DaltavioActivity()
                {
                    ActivityId = (string)jsonActivity["ActivityId"],
                    OriginalActivityId = (string)jsonActivity["OriginalActivityId"],
                    ProfileId = (string)jsonActivity["ProfileId"],
                    Title = (string)jsonActivity["Title"],
                    Description = (string)jsonActivity["Description"],
                    IconId = (string)jsonActivity["IconId"],
                    StartTime = TimeFormatter.StringToDateTime((string)jsonActivity["StartTime"]),
                    EndTime = TimeFormatter.StringToDateTime((string)jsonActivity["EndTime"]),


                    NotifyBeforeEnd = SafeIntegerCheck(jsonActivity, "NotifyBeforeEnd"),
                    EnableNotifyBeforeEnd = SafeBooleanCheck(jsonActivity, "EnableNotifyBeforeEnd"),
                    EnableNotifyStart = SafeBooleanCheck(jsonActivity, "EnableNotifyStart"),
                    EnableNotifyHalfway = SafeBooleanCheck(jsonActivity, "EnableNotifyHalfway"),
                    EnableReminderBeforeStart = SafeBooleanCheck(jsonActivity, "EnableReminderBeforeStart"),
                    ReminderBeforeStart = SafeIntegerCheck(jsonActivity, "ReminderBeforeStart"),
                    VibrationStrength = SafeIntegerCheck(jsonActivity, "VibrationStrength"),


                    StarsAwarded = SafeBooleanCheck(jsonActivity, "StarsAwarded"),
                    Stars = SafeIntegerCheck(jsonActivity, "Stars"),
                    StarsStartTime = SafeIntegerCheck(jsonActivity, "StarsStartTime"),
                    StarsEndTime = SafeIntegerCheck(jsonActivity, "StarsEndTime"),

                    UseProgressbarCountdown = SafeBooleanCheck(jsonActivity, "UseProgressbarCountdown"),
                    ProgressBarColor = SafeIntegerCheck(jsonActivity, "ProgressBarColor"),
                    ProgressBarColorHex = (string)jsonActivity["ProgressBarColorHex"],

                    AllowEarlyStart = SafeBooleanCheck(jsonActivity, "AllowEarlyStart"),
                    AllowEarlyEnd = SafeBooleanCheck(jsonActivity, "AllowEarlyEnd"),
                    Icon = JsonToIcon(jsonActivity["Icon"].ToString())
                };

                // The icon's own IconId is overwritten with the activity's IconId, so the two
                // match after parsing.
                webActivity.Icon.IconId = (string) jsonActivity["IconId"];

                // Any exception while reading or converting ActivitySchedule is caught and
                // replaced with DaltavioActivity.DefaultActivitySchedule(), so a bad schedule does
                // not drop the activity.
                try
                {
                    webActivity.ActivitySchedule = JsonToActivitySchedule(jsonActivity["ActivitySchedule"].ToString());
                }
                catch
                {
                    webActivity.ActivitySchedule = DaltavioActivity.DefaultActivitySchedule();
                }

                webActivityList.Add(webActivity);
                    
                
            }

            return webActivityList;
        }

        /// <summary>
        /// Returns false both for a missing key and for a null value, so callers cannot tell either
        /// case apart from an explicit false.
        /// </summary>
        private static bool SafeBooleanCheck(JsonValue jsonActivity, string jsonKey)
        {
            if (jsonActivity.ContainsKey(jsonKey))
            {
                if (jsonActivity[jsonKey] != null)
                {
                    return (bool) jsonActivity[jsonKey];
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same rule as SafeBooleanCheck, with 0 as the fallback. For example, a
        /// missing ReminderBeforeStart becomes 0 seconds, which puts AlarmCalculator's reminder
        /// exactly at the actual start.
        /// </summary>
        private static int SafeIntegerCheck(JsonValue jsonActivity, string jsonKey)
        {
            if (jsonActivity.ContainsKey(jsonKey))
            {
                if (jsonActivity[jsonKey] != null)
                {
                    return (int)jsonActivity[jsonKey];
                }
            }
            return 0;
        }


        private static DaltavioActivity.DaltavioActivitySchedule JsonToActivitySchedule(string jsonString)
        {
            // A Newtonsoft failure here is not caught in this method; it reaches the catch in
            // WebJsonToSchedule, which substitutes the default schedule.
            DaltavioActivity.DaltavioActivitySchedule schedule = JsonConvert.DeserializeObject<DaltavioActivity.DaltavioActivitySchedule>(jsonString);

            // Failures in the EndDate step are swallowed, leaving whatever EndDate Newtonsoft
            // produced.
            try
            {

                JsonValue obj = JsonValue.Parse(jsonString);

                if (obj.ContainsKey("EndDate"))
                {
                    schedule.EndDate = TimeFormatter.StringToDateTime((string)obj["EndDate"]);
                } else
                {
                    // Without an EndDate key, the schedule's end becomes the latest date DateTime
                    // can represent.
                    schedule.EndDate = DateTime.MaxValue;
                }

            } catch (Exception e)
            {
                
            }


            return schedule;
        }

        /// <summary>
        /// String fields are read by direct cast and the two flags through SafeBooleanCheck; the
        /// caller later overwrites the IconId read here.
        /// </summary>
        private static DaltavioIcon JsonToIcon(string jsonString)
        {
            JsonValue obj = JsonValue.Parse(jsonString);

            return new DaltavioIcon()
            {
                IconId = (string)obj["IconId"],
                Name = (string)obj["Name"],
                Url = (string)obj["Url"],
                Profile = (string)obj["Profile"],
                ProfileId = (string)obj["ProfileId"],
                Tags = (string)obj["Tags"],
                Public = SafeBooleanCheck(obj, "Public"),
                Extension = (string)obj["Extension"],
                Deleted = SafeBooleanCheck(obj,"Deleted")
            };
        }


        #endregion

        #region Help methods

        /// <summary>
        /// Key and content are inserted as they are, with no escaping, so ("Title", "Tea") gives
        /// "Title":"Tea" and any quote inside content ends up in the output unchanged.
        /// </summary>
        public static string SerializeString(string key, string content)
        {
            return "\"" + key + "\":\"" + content + "\"";
        }

        /// <summary>
        /// The date is formatted by DateTime.ToString() in the current culture's format rather than
        /// ISO 8601, and it is quoted like a string.
        /// </summary>
        private static string SerializeDateTime(string key, DateTime dateTime)
        {
            return "\"" + key + "\":\"" + dateTime.ToString() + "\"";
        }

        /// <summary>
        /// The integer is quoted too, so 5 becomes "key":"5", a JSON string rather than a number.
        /// </summary>
        private static string SerializeInteger(string key, int i)
        {
            return "\"" + key + "\":\"" + i.ToString() + "\"";
        }

        /// <summary>
        /// bool.ToString() gives True or False with a capital first letter, and the result is
        /// placed inside quotes.
        /// </summary>
        private static string SerializeBoolean(string key, bool b)
        {
            return "\"" + key + "\":\"" + b.ToString() + "\"";
        }

        #endregion
    }
}
