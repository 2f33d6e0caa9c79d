/*
 * Declares how local alarms are managed: RefreshAlarms rebuilds them for a device, CancelAlarms
 * clears them, and each Create method schedules one alarm at a given time for an activity or
 * question.
 */
using System;


namespace common.Core
{
    interface IAlarmManager
    {
        void RefreshAlarms(CurrentDevice device);

        void CancelAlarms();

        void CreateActivityDoneAlarm(DateTime notificationTime, DaltavioActivity activity);

        void CreateActivityHalfwayAlarm(DateTime notificationTime, DaltavioActivity activity);

        void CreateActivityStartedAlarm(DateTime notificationTime, DaltavioActivity activity);

        void CreateActivityReminderBeforeStartAlarm(DateTime notificationTime, DaltavioActivity activity);

        void CreateQuestionStartedAlarm(DateTime notificationTime, DaltavioQuestion question);
    }
}
