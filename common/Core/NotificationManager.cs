/*
 * Builds the local notifications for upcoming activities and questions and compares them with
 * notifications already pending. GetSortedNotifications takes the next activities from the
 * schedule and the next questions from the question manager. For each activity it adds a reminder,
 * start, halfway or done notification when the user setting and the activity's own flag both allow
 * it and the fire time has not passed. OrganizeNotifications then sorts the result and merges a
 * done notification with the start of the following activity. GetNotificationsToSchedule and
 * GetNotificationsToCancel diff requested against pending using NotificationsAreEqual.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using common.Storage;
using common.Tools;


using galsarex.translation;


namespace common.Core
{
    abstract class NotificationManager
    {
        public abstract void SetupNotifications();
        public abstract void CancelNotifications();


        // ############################################ GetSortedNotifications ########################################################### 


        public static List<NotificationObject> GetSortedNotifications(CurrentDevice device,
                                                                      int activityCount, int questionCount){

            List<NotificationObject> notifications = new List<NotificationObject>();


            // These include activities already running, since GetFollowingActivities keeps every
            // activity whose end is still ahead.
            List<DaltavioActivity> activities = device.DaltavioSchedule.GetFollowingActivities(activityCount);
            // User settings are read from the repository on every call, so changed settings take
            // effect the next time the list is built.
            UserSettings userSettings = device.Repository.LoadUserSettings();


            // Produce notifications for activities
            if(activities != null){
                foreach (DaltavioActivity activity in activities) {
                    SetupNotificationsForActivity(activity, notifications, device, userSettings);
                }
            }


            // Produce notifications for questions
            List<DaltavioQuestion> questions = device.DaltavioQuestionManager.GetNextQuestions(questionCount);
            if(questions != null && questions.Count > 0){
                foreach (DaltavioQuestion question in questions) {
                    // Question notifications fire at the question's StartTime and, unlike the
                    // activity ones, are added without checking whether that time has passed.
                    notifications.Add(new NotificationObject(NotificationObject.QuestionStart,
                                                             question,
                                                             question.StartTime,
                                                             "",
                                                             question.Title));
                }
            }


            // Sort, reschedule, and return notifications
            return OrganizeNotifications(notifications, 15);
        }



       private static void SetupNotificationsForActivity(DaltavioActivity activity, List<NotificationObject> notifications,
                                                          CurrentDevice device, UserSettings settings) {

            // Each banner setting gates its own kind independently, so any combination of the four
            // can be produced for one activity.
            if(settings.AllowActivityReminderBannerNotifications){
                AddNotificationForReminderBeforeStart(activity, notifications, device);
            }

            if (settings.AllowActivityStartBannerNotifications){
                AddNotificationForActivityStart(activity, notifications, device);
            }

            if(settings.AllowActivityHalfwayBannerNotifications){
                AddNotificationForActivityHalfWay(activity, notifications, device);
            }

            if(settings.AllowActivityDoneBannerNotifications){
                AddNotificationForActivityDone(activity, notifications, device);
            }
       }



        // ############################################ Private methods ########################################################### 



        private static void AddNotificationForReminderBeforeStart(DaltavioActivity activity, List<NotificationObject> notifications,
                                                                           CurrentDevice device){


            DateTime actualStartTime = activity.GetActualStartTime(device);
            // ReminderBeforeStart is taken as seconds; a value of 300 with an actual start of
            // 10:00:00 fires at 09:55:00.
            DateTime fireTime = actualStartTime.AddSeconds(-activity.ReminderBeforeStart);


            // The notification is dropped when the activity flag is off or when the reminder time
            // is already past, even if the start itself is still ahead.
            if (!activity.EnableReminderBeforeStart || fireTime < DateTime.Now) {
                return;
            }


            notifications.Add(new NotificationObject(NotificationObject.ActivityReminder, activity, fireTime));
        }




        private static void AddNotificationForActivityStart(DaltavioActivity activity, List<NotificationObject> notifications,
                                                                 CurrentDevice device){

            DateTime actualStartTime = activity.GetActualStartTime(device);

            if (!activity.EnableNotifyStart || actualStartTime < DateTime.Now) {
                return;
            }


            notifications.Add(new NotificationObject(NotificationObject.ActivityStart, activity, actualStartTime));

        }



        private static void AddNotificationForActivityHalfWay(DaltavioActivity activity, List<NotificationObject> notifications,
                                                                   CurrentDevice device){

            DateTime actualStartTime = activity.GetActualStartTime(device);
            // The halfway point uses the actual start but the scheduled EndTime. For a 10:00 to
            // 11:00 activity started at 09:40, the duration is 80 minutes and the notification
            // fires at 10:20.
            double durationMinutes = (activity.EndTime - actualStartTime).TotalMinutes;
            DateTime fireTime = actualStartTime.AddMinutes(durationMinutes / 2);


            if (!activity.EnableNotifyHalfway || fireTime < DateTime.Now) {
                return;
            }


            notifications.Add(new NotificationObject(NotificationObject.ActivityHalfway, activity, fireTime));

        }





        private static void AddNotificationForActivityDone(DaltavioActivity activity, List<NotificationObject> notifications,
                                                                CurrentDevice device){


            DateTime actualEndTime = activity.GetActualEndTime(device);
            // Fires a fixed 5 seconds before the actual end. For an end at 11:00:00 it fires at
            // 10:59:55, which lies within the 10-second merge window of a following start at
            // 11:00:00.
            DateTime fireTime = actualEndTime.AddSeconds(-5);


            if (!activity.EnableNotifyBeforeEnd || fireTime < DateTime.Now) {
                return;
            }


            notifications.Add(new NotificationObject(NotificationObject.ActivityDone, activity, fireTime));

        }



        // ############################################ OrganizeNotifications ########################################################### 



        public static List<NotificationObject> OrganizeNotifications(List<NotificationObject> notifications, int minimumQuestionInterval){

            // OrderBy is stable, so notifications with the same fire time keep the order in which
            // they were added.
            List <NotificationObject> sortedNotifications = notifications.OrderBy(notification => notification.FireTime).ToList();
            List <NotificationObject> newNotifications = new List<NotificationObject>();

            NotificationObject previousNotification = null;

            foreach (NotificationObject notification in sortedNotifications) {

                if(previousNotification != null){

                    // Need to concatenate notifications ActivityDone and ActivityStart
                    if( SubsequentActivityDoneAndStart(previousNotification, notification)){
                        
                        // Remove ActivityDone that did not get concatenated
                        if (newNotifications.Count > 0 && newNotifications[newNotifications.Count - 1] == previousNotification){
                            newNotifications.RemoveAt(newNotifications.Count - 1);
                        }else{
                            Console.WriteLine("NotificationManager - WARNING - Attempting to concatenate activity start and done notifications, but " +
                                                  "previous notification is not of type activity done");
                        }

                        // Add combined notification
                        newNotifications.Add(ConcatenateActivityDoneAndStart(previousNotification, notification));

                        // Because previousNotification becomes the start notification, which is
                        // not of the done kind, a merged start cannot be merged a second time.
                        previousNotification = notification;
                        continue;
                    }
                }

                newNotifications.Add(notification);
                previousNotification = notification;

            }


            return newNotifications;

        }


        private static Boolean SubsequentActivityDoneAndStart(NotificationObject previousNotification,
                                                                   NotificationObject notification){

            // The list is sorted, so the gap is never negative; a gap of exactly 10 seconds still
            // allows a merge.
            if ((notification.FireTime - previousNotification.FireTime).TotalSeconds > 10) {
                return false;
            }


            // Order matters: only a done notification followed by a start notification qualifies,
            // never the reverse.
            if (previousNotification.type.Equals(NotificationObject.ActivityDone) && 
                notification.type.Equals(NotificationObject.ActivityStart)) {

                return true;
            }


            return false;

        }


        private static NotificationObject ConcatenateActivityDoneAndStart(NotificationObject notificationDone,
                                                                               NotificationObject notificationStart){


            DaltavioActivity activityDone = notificationDone.Activity;
            DaltavioActivity activityStart = notificationStart.Activity;

            // The title is the localized AppResource.AppleWatch_NowBegins text, and the body is
            // the title of the starting activity.
            string title = AppResource.AppleWatch_NowBegins;
            string body = activityStart.Title;


            // The pair keeps the finished activity first and the starting activity second.
            Tuple<DaltavioActivity, DaltavioActivity> activityPair = new Tuple<DaltavioActivity, DaltavioActivity>(activityDone, activityStart);

            // The merged notification takes the start's fire time, so it appears when the next
            // activity begins rather than 5 seconds earlier.
            NotificationObject newNotification = new NotificationObject(NotificationObject.ActivityChange,
                                                                        activityPair,
                                                                        notificationStart.FireTime,
                                                                        title,
                                                                        body);
            return newNotification;
        }








        // ############################################ Compare Notifications ########################################################### 





        public static List<NotificationObject> GetNotificationsToSchedule(ICollection<NotificationObject> pendingNotifications,
                                                                                    ICollection<NotificationObject> requestedNotifiations){
           
            // Example: if pending holds A and B and requested holds B and C, this returns [C], and
            // GetNotificationsToCancel returns [A].
            List<NotificationObject> notificationsToSchedule = new List<NotificationObject>();

            foreach(NotificationObject notification in requestedNotifiations ){

                if(!NotificationListCoversNotification(pendingNotifications, notification)){
                    notificationsToSchedule.Add(notification);
                }

            }

            return notificationsToSchedule;
        }



        public static List<NotificationObject> GetNotificationsToCancel(ICollection<NotificationObject> pendingNotifications,
                                                                                  ICollection<NotificationObject> requestedNotifications){
            

            // Mirrors GetNotificationsToSchedule with the roles swapped: pending items absent from
            // the requested list are returned for cancelling.
            List<NotificationObject> notificationsToCancel = new List<NotificationObject>();

            foreach (NotificationObject notification in pendingNotifications) {

                if (!NotificationListCoversNotification(requestedNotifications, notification)) {
                    notificationsToCancel.Add(notification);
                }
            }

            return notificationsToCancel;
        }







        private static Boolean NotificationListCoversNotification(ICollection<NotificationObject> notifications,
                                                                       NotificationObject n1) {


            // A linear scan on each call, so the two diff methods cost pending size times
            // requested size comparisons.
            foreach (NotificationObject n2 in notifications) {
                if (NotificationsAreEqual(n1, n2)) {
                    return true;
                }
            }

            return false;
        }




        private static Boolean NotificationsAreEqual(NotificationObject n1, NotificationObject n2){
            
            // Fire time, type and ObjectId must all match before the titles are compared.
            if(n1.FireTime != n2.FireTime) {
                return false;
            }

            if(n1.type != n2.type) {
                return false;
            }

            if(n1.ObjectId != n2.ObjectId) {
                return false;
            }


            // Object  id is not sufficient for activity changed notification
            // Object ids and fire times are for activitiy and activity done the same for two notifications.
            // We need to compare the titles.

            string key1 = null;
            string key2 = null;

            // A question title overrides an activity title when both are set. If neither object is
            // present, both keys stay null and compare equal.
            if(n1.Activity != null){
                key1 = n1.Activity.Title;
            }
            if(n2.Activity != null){
                key2 = n2.Activity.Title;
            }

            if(n1.Question != null){
                key1 = n1.Question.Title;
            }
            if (n2.Question != null) {
                key2 = n2.Question.Title;
            }


            if (key1 != key2){
                return false;
            }

            return true;
        }



    }
}
