/*
 * Carries one scheduled notification: a type string naming its kind, the activity, activity pair
 * or question it concerns, the fire time and optional title and body text. ObjectId comes from the
 * activity id, the question id or the first activity of a pair, depending on the constructor used.
 * The Is methods test the type string against the shared constants.
 */
using System;

namespace common.Core
{
    class NotificationObject
    {
        /// <summary>
        /// The Is methods compare type against these values. A type holding any other text makes
        /// all six return false.
        /// </summary>
        public static string ActivityReminder = "ActivityReminder";
        public static string ActivityStart = "ActivityStart";
        public static string ActivityHalfway = "ActivityHalfway";
        public static string ActivityDone = "ActivityDone";
        public static string ActivityChange = "ActivityChange";
        public static string QuestionStart = "QuestionStart";

        public String type;
        public DaltavioActivity Activity;
        public Tuple<DaltavioActivity, DaltavioActivity> ActivityPair;
        public DaltavioQuestion Question;
        public String ObjectId;
        public DateTime FireTime;
        public string NotificationTitle;
        public string NotificationBody;
        

        /// <summary>
        /// activity must not be null, because its ActivityId is read at once. Title and body stay
        /// null with this constructor.
        /// </summary>
        public NotificationObject(String type, DaltavioActivity activity, DateTime fireTime){
            this.type = type;
            this.Activity = activity;
            this.ObjectId = this.Activity.ActivityId;
            this.FireTime = fireTime;
        }

        public NotificationObject(string type, DaltavioActivity activity, DateTime fireTime, string notificationTitle, string notificationBody)
        {
            this.type = type;
            this.Activity = activity;
            this.ObjectId = this.Activity.ActivityId;
            this.FireTime = fireTime;
            this.NotificationTitle = notificationTitle;
            this.NotificationBody = notificationBody;
        }

        public NotificationObject(string type, DaltavioQuestion question, DateTime fireTime, string notificationTitle, string notificationBody)
        {
            this.type = type;
            this.Question = question;
            this.ObjectId = question.QuestionId;
            this.FireTime = fireTime;
            this.NotificationTitle = notificationTitle;
            this.NotificationBody = notificationBody;
        }

        /// <summary>
        /// Only the first activity's id becomes ObjectId, and Activity stays null for a pair.
        /// </summary>
        public NotificationObject(string type, Tuple<DaltavioActivity, DaltavioActivity> activityPair, DateTime fireTime, string notificationTitle, string notificationBody)
        {
            this.type = type;
            this.ActivityPair = activityPair;
            this.ObjectId = activityPair.Item1.ActivityId;
            this.FireTime = fireTime;
            this.NotificationTitle = notificationTitle;
            this.NotificationBody = notificationBody;
        }

        public void Print()
        {
            System.Console.WriteLine("NotificationObject of type "+type+" , firetime is "+FireTime);
        }

        /// <summary>
        /// String == compares content, so equal text matches even when it is not the same constant
        /// object.
        /// </summary>
        public bool IsActivityReminder()
        {
            return type == ActivityReminder;
        }
        public bool IsActivityStart()
        {
            return type == ActivityStart;
        }

        public bool IsActivityHalfway()
        {
            return type == ActivityHalfway;
        }
        public bool IsActivityDone()
        {
            return type == ActivityDone;
        }

        public bool IsActivityChange()
        {
            return type == ActivityChange;
        }

        public bool IsQuestionStart()
        {
            return type == QuestionStart;
        }
    }
}
