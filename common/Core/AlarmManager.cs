/*
 * Schedules notification alarms for the activity running now, the activity that comes next and the
 * next upcoming question, all read from the device's schedule and question manager. A refresh
 * first stores the current and next activity and cancels the held alarms. It then sets up halfway
 * and done alarms for the current activity, reminder and start alarms for the next one, and last a
 * start alarm for the next question. Each activity step checks that activity's enable flag. Every
 * step except the activity start alarm skips times already past before calling a virtual Create
 * method. The base Create methods only write an error line, so alarms come into being only where a
 * derived class overrides them.
 */
using System;
using System.Collections.Generic;

namespace common.Core
{
    class AlarmManager<T> : IAlarmManager where T : Alarm, new()
    {
        #region Singleton
        private static AlarmManager<T> instance;

        /// <summary>
        /// There is one instance per closed generic type. The first call creates it and keeps that
        /// device; the device argument of later calls is ignored.
        /// </summary>
        public static IAlarmManager Instance(CurrentDevice device)
        {
            if (AlarmManager<T>.instance == null)
            {
                AlarmManager<T>.instance = new AlarmManager<T>(device);
            }
            return AlarmManager<T>.instance;
        }

        public AlarmManager(CurrentDevice device)
        {
            this.device = device;
            alarms = new List<Alarm>();
            this.currentActivity = null;
            this.nextActivity = null;
        }
        #endregion

        protected List<Alarm> alarms;
        protected CurrentDevice device;

        /// <summary>
        /// These hold the last pair given to SetupActivityAlarms. Either may be null when the
        /// schedule has no such activity.
        /// </summary>
        protected DaltavioActivity currentActivity;
        protected DaltavioActivity nextActivity; 

        /// <summary>
        /// This works like RefreshAlarms but looks up activities for a chosen moment. The past-time
        /// checks in the setup steps still compare against DateTime.Now, and time calculations use
        /// the device given at construction, not this argument.
        /// </summary>
        public void RefreshAlarmsAtDateTime(CurrentDevice device, DateTime dateTime)
        {
            DaltavioActivity currentActivity = device.DaltavioSchedule.GetActivityByDateTime(dateTime);
            DaltavioActivity nextActivity = device.DaltavioSchedule.GetNextActivityByDateTime(dateTime);
            SetupActivityAlarms(currentActivity, nextActivity);
            SetupQuestionAlarms(device);
        }

        public void RefreshAlarms(CurrentDevice device)
        {
            DaltavioActivity currentActivity = device.DaltavioSchedule.GetCurrentActivity();
            DaltavioActivity nextActivity = device.DaltavioSchedule.GetNextActivity();
            SetupActivityAlarms(currentActivity, nextActivity);
            SetupQuestionAlarms(device);
        }

        /// <summary>
        /// Order matters here: the pair is stored and the held alarms are cancelled before any new
        /// alarm is requested.
        /// </summary>
        private void SetupActivityAlarms(DaltavioActivity current, DaltavioActivity next)
        {
            this.currentActivity = current;
            this.nextActivity = next;

            CancelAlarms();
            
            if (this.currentActivity != null)
            {
                SetupActivityHalfwayAlarm(this.currentActivity);
                SetupActivityDoneAlarm(this.currentActivity);
            }
            if (this.nextActivity != null)
            {
                SetupActivityReminderBeforeStartAlarm(this.nextActivity);
                SetupActivityStartedAlarm(this.nextActivity);
            }
        }

        /// <summary>
        /// Only the single earliest question starting at or after now gets an alarm, and nothing
        /// happens when none is upcoming. The refreshes call this after the activity cancel, so
        /// that cancel does not reach it.
        /// </summary>
        public void SetupQuestionAlarms(CurrentDevice device)
        {
            DaltavioQuestion nextQuestion = device.DaltavioQuestionManager.GetNextQuestion();
            if (nextQuestion == null)
            {
                return;
            }
            SetupQuestionStarted(nextQuestion);
        }

        public void CancelAlarms()
        {
            foreach (Alarm alarm in alarms)
            {
                alarm.Cancel();
            }
            alarms.Clear();
        }

        private void SetupActivityDoneAlarm(DaltavioActivity currentAct)
        {
            DateTime notificationTime = Tools.AlarmCalculator.NotifyTaskDone(currentAct, device);
            if (!currentAct.EnableNotifyBeforeEnd)
            {
                return;
            }
            // Compare is positive when now is later than the computed time, so a done time already
            // passed is dropped. A time equal to now still gets an alarm.
            if(DateTime.Compare(DateTime.Now, notificationTime) > 0)
            {
                return;
            }
            // The alarm is created through the device's alarm manager rather than this object, so
            // that manager's override handles it.
            device.AlarmManager.CreateActivityDoneAlarm(notificationTime, currentAct);
        }

        public virtual void CreateActivityDoneAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            Console.WriteLine("AlarmManager common - Error. CreateActivityDoneAlarm not overriden");
        }

        private void SetupActivityHalfwayAlarm(DaltavioActivity currentAct)
        {
            if (!currentAct.EnableNotifyHalfway)
            {
                return;
            }
            DateTime notificationTime = Tools.AlarmCalculator.NotifyHalfway(currentAct, device);
            if (DateTime.Compare(DateTime.Now, notificationTime) > 0)
            {
                return;
            }
            CreateActivityHalfwayAlarm(notificationTime, currentAct);
        }

        public virtual void CreateActivityHalfwayAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            Console.WriteLine("AlarmManager common - Error. CreateActivityHalfwayAlarm not overriden");
        }

        private void SetupActivityStartedAlarm(DaltavioActivity nextAct)
        {
            if (!nextAct.EnableNotifyStart)
            {
                System.Console.WriteLine("AlarmManager - Next Activity \"" + nextAct.Title + "\" do not want to be notified at start");
                return;
            }
            // The start alarm uses the activity's own StartTime and makes no past-time check.
            DateTime notificationTime = nextAct.StartTime;
            CreateActivityStartedAlarm(notificationTime, nextAct);
        }

        public virtual void CreateActivityStartedAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            Console.WriteLine("AlarmManager common - Error. CreateActivityStartedAlarm not overriden");
        }
        
        private void SetupActivityReminderBeforeStartAlarm(DaltavioActivity nextAct)
        {
            // A disabled reminder or a lead time of zero or less means no reminder. For example,
            // ReminderBeforeStart 0 with the flag on still returns here.
            if (!nextAct.EnableReminderBeforeStart || nextAct.ReminderBeforeStart <= 0)
            {
                System.Console.WriteLine("AlarmManager - Next Activity \"" + nextAct.Title + "\"  do not want to be reminded before start");
                return;
            }
            DateTime notificationTime = Tools.AlarmCalculator.ReminderBeforeStart(nextAct, device);
            if (DateTime.Compare(DateTime.Now, notificationTime) > 0)
            {
                return;
            }
            CreateActivityReminderBeforeStartAlarm(notificationTime, nextAct);
        }

        public virtual void CreateActivityReminderBeforeStartAlarm(DateTime notificationTime, DaltavioActivity activity)
        {
            Console.WriteLine("AlarmManager common - Error. CreateActivityReminderBeforeStartAlarm not overriden");
        }

        private void SetupQuestionStarted(DaltavioQuestion question)
        {
            DateTime notificationTime = question.StartTime;
            if (DateTime.Compare(DateTime.Now, notificationTime) > 0)
            {
                return;
            }
            device.AlarmManager.CreateQuestionStartedAlarm(notificationTime, question);
        }

        public virtual void CreateQuestionStartedAlarm(DateTime notificationTime, DaltavioQuestion question)
        {
            Console.WriteLine("AlarmManager common - Error. CreateQuestionStartedAlarm not overriden");
        }

        /// <summary>
        /// This compares the given pair with the stored pair and then overwrites the stored fields,
        /// so a second call with the same pair returns true.
        /// </summary>
        private bool SameActivities(DaltavioActivity current, DaltavioActivity next)
        {
            bool same = SameActivity(current, this.currentActivity);
            same &= SameActivity(next, this.nextActivity);

            this.currentActivity = current;
            this.nextActivity = next;

            return same;
        }

        /// <summary>
        /// Two nulls count as the same and one null as different; otherwise only ActivityId
        /// decides.
        /// </summary>
        private bool SameActivity(DaltavioActivity a, DaltavioActivity b)
        {
            if(a == null && b == null)
            {
                return true;
            }
            if ((a == null && b != null) || (a != null && b == null))
            {
                return false;
            }
            return a.ActivityId.Equals(b.ActivityId);
        }
    }
}
