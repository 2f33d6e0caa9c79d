/*
 * Schedules phone alarms for activities and questions. Each Create...Alarm override builds an
 * AlarmPhone, adds it to the inherited alarms list and arms it with one of the On... handlers.
 * When an alarm fires, its handler does nothing while the app is in the background or when
 * NotificationView has no instance. Otherwise the handler plays the matching sound or vibration
 * and updates the view. Question data reaches OnQuestionStarted through the shared
 * questionToInitialize field, which AlarmPhone sets just before it calls the handler.
 */
using System;
using common;
using common.Core;
using galsarex.UI.Notification;
using galsarex.UI.Question;
using Xamarin.Forms;

namespace galsarex.Core
{
    class AlarmManagerPhone : AlarmManager<AlarmPhone>, IAlarmManager
    {
        // Properties
        static AlarmManagerPhone instance = null;
        /// <summary>
        /// AlarmPhone writes this field right before every handler runs, and only OnQuestionStarted
        /// reads it; activity alarms write null into it.
        /// </summary>
        public DaltavioQuestion questionToInitialize = null; // To handle alarm + pin swipe

        // Public interface
        public AlarmManagerPhone(CurrentDevice device) : base(device)
        {
            // The constructor is public and overwrites the static instance, so any directly built
            // object becomes the one that Instance() returns. Once an instance exists, Instance
            // ignores its argument.
            instance = this;
        }

        public static AlarmManagerPhone Instance(CurrentDevice currentDevice)
        {
            if (instance == null)
            {
                instance = new AlarmManagerPhone(currentDevice);
            }
            return instance;
        }

        private void CreateAlarm(DateTime notificationTime, Action action, DaltavioActivity activity, DaltavioQuestion question)
        {
            var alarm = new AlarmPhone();
            // The alarm is kept in the inherited alarms list; the timer itself is started by
            // Setup.
            alarms.Add(alarm);
            alarm.Setup(notificationTime, action, activity, question);
        }

        public override void CreateActivityDoneAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            // Activity alarms carry no question, so when they fire they clear
            // questionToInitialize.
            CreateAlarm(notificationTime, OnActivityDone, activity, null);
        }

        public override void CreateActivityHalfwayAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            CreateAlarm(notificationTime, OnActivityHalfway, activity, null);
        }

        public override void CreateActivityReminderBeforeStartAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            CreateAlarm(notificationTime, OnActivityReminderBeforeStart, activity, null);
        }

        public override void CreateActivityStartedAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            CreateAlarm(notificationTime, OnActivityStarted, activity, null);
        }

        public override void CreateQuestionStartedAlarm(DateTime notificationTime, DaltavioQuestion question)
        {
            CreateAlarm(notificationTime, OnQuestionStarted, null, question);
        }




        public void OnActivityHalfway()
        {
            // These events are dropped, not queued, when the app is backgrounded or
            // NotificationView does not exist yet.
            if (NotificationView.Instance == null || Phone.Instance.ApplicationStateManager.ApplicationInBackground)
            {
                return;
            }
            Phone.Instance.SoundVibrationManager.OnActivityHalfwayInternal();
            NotificationView.Instance.OnActivityHalfway();
        }

        public void OnActivityDone()
        {
            if (NotificationView.Instance == null || Phone.Instance.ApplicationStateManager.ApplicationInBackground)
            {
                return;
            }
            Phone.Instance.SoundVibrationManager.OnActivityDoneInternal();
            NotificationView.Instance.OnActivityDone();
        }

        public void OnActivityReminderBeforeStart()
        {
            if (NotificationView.Instance == null || Phone.Instance.ApplicationStateManager.ApplicationInBackground)
            {
                return;
            }
            Phone.Instance.SoundVibrationManager.OnActivityReminderInternal();
            NotificationView.Instance.OnActivityReminder();
        }

        public void OnActivityStarted()
        {
            if (NotificationView.Instance == null || Phone.Instance.ApplicationStateManager.ApplicationInBackground)
            {
                return;
            }
            Phone.Instance.SoundVibrationManager.OnActivityStartInternal();
            // The start alarm drives the countdown display in NotificationView.
            NotificationView.Instance.OnActivityCountdown();
        }

        public void OnQuestionStarted()
        {
            if (NotificationView.Instance == null || Phone.Instance.ApplicationStateManager.ApplicationInBackground)
            {
                return;
            }

            // The checks run in this order: missing question, question already marked Popped, no
            // QuestionView, then watch app installed. Any hit returns before a sound plays.
            if (questionToInitialize == null)
            {
                Console.WriteLine("AlarmManagerPhone - >> ERROR << - OnQuestionStarted, but questionToInitialize is null");
                return;
            }

            if (questionToInitialize.Popped) {
                Console.WriteLine("AlarmManagerPhone - OnQuestionStarted called with question " + questionToInitialize.Title + " - Question is already popped by device: '" + questionToInitialize.AnswerDevice + "'. Skipping the question promp");
                return;
            }

            if (QuestionView.Instance == null)
            {
                Console.WriteLine("AlarmManagerPhone - >> ERROR << - OnQuestionStarted call, but QuestionView.Instance is null");
                return;
            }

            // Check if watch app is installed - if so the question is skipped on the phone to avoid double answers
            if (Phone.Instance.WatchSyncManager.GetConnectionStatus().WatchAppInstalled)
            {
                Console.WriteLine("AlarmManagerPhone - OnQuestionStarted called with question " + questionToInitialize.Title + " - A watch app has been detected, and the questions is skipped on the phone");
                return;
            }

            // The sound plays first, then the view opens with the question captured by the alarm
            // that fired.
            Phone.Instance.SoundVibrationManager.OnQuestionStartInternal();
            QuestionView.Instance.InitiateQuestion(questionToInitialize);
        }
    }
}
