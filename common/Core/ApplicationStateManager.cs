/*
 * Tracks login and foreground/background state and runs logout cleanup through the managers the
 * device exposes. Each public entry point sets its flags first and then calls a virtual hook whose
 * base version only logs that it was not overridden, so a subclass sees the new state inside the
 * hook. LogOut clears stored user data and tokens, cancels notifications and alarms, and only then
 * clears LoggedIn before calling OnVoluntaryLogOut.
 */
using System;

namespace common.Core
{
    internal class ApplicationStateManager
    {
        public bool LoggedIn;
        public bool ApplicationInForeground;
        public bool ApplicationInBackground;
        public bool QuestionInProgress;
        public bool UpdateUserInterfaceOnEnterForeground;

        /// <summary>
        /// Provides the profile, repository, schedule, question, feedback, notification and alarm
        /// managers that LogOut reaches; it is fixed at construction.
        /// </summary>
        private readonly CurrentDevice device;
        internal ApplicationStateManager(CurrentDevice device)
        {
            this.device = device;
        }

        public void Login()
        {
            LoggedIn = true;
            OnLogin();
        }

        public virtual void OnLogin()
        {
            Console.WriteLine("ApplicationStateManager - OnLogin is NOT overriden");
        }

        /// <summary>
        /// Cleanup runs before the hook, so OnVoluntaryLogOut finds profile, tokens, schedule,
        /// questions and feedback already emptied and LoggedIn already false.
        /// </summary>
        public void LogOut()
        {
            Console.WriteLine("ApplicationStateManager - LogOut called at " + DateTime.Now);

            ClearUserProperties();

            CancelNotifications();
            CancelAlarms();
            LoggedIn = false;

            OnVoluntaryLogOut();
        }

        public virtual void OnExpiredLogOut()
        {
            Console.WriteLine("ApplicationStateManager - OnExpiredLogOut is NOT overriden");
        }

        public virtual void OnVoluntaryLogOut()
        {
            Console.WriteLine("ApplicationStateManager - OnVoluntaryLogOut is NOT overriden");
        }

        private void CancelNotifications()
        {
            device.NotificationManager.CancelNotifications();
        }

        private void CancelAlarms()
        {
            device.AlarmManager.CancelAlarms();
        }

        /// <summary>
        /// Both tokens are overwritten through the repository with empty strings rather than
        /// removed.
        /// </summary>
        private void ClearUserProperties()
        {
            device.ProfileManager.ClearProfileManager();
            device.Repository.SaveAccessToken("");
            device.Repository.SaveRefreshToken("");
            device.DaltavioSchedule.ClearSchedule();
            device.DaltavioQuestionManager.ClearQuestions();
            device.FeedbackManager.ClearFeedbackItems();
        }

        public void ApplicationWillStart()
        {
            OnApplicationStart();
        }

        public virtual void OnApplicationStart()
        {
            Console.WriteLine("ApplicationStateManager - OnApplicationStart is NOT overriden");
        }

        /// <summary>
        /// The two flags are always set as opposites here and in ApplicationDidEnterBackground, so
        /// both are false only before the first transition.
        /// </summary>
        public void ApplicationDidEnterForeground()
        {
            Console.WriteLine("ApplicationStateManager - Application did enter foreground at " + DateTime.Now);
            ApplicationInBackground = false;
            ApplicationInForeground = true;
            OnApplicationEnteringForeground();
        }

        public virtual void OnApplicationEnteringForeground()
        {
            Console.WriteLine("ApplicationStateManager - OnApplicationEnteringForeground is NOT overriden");
        }

        public void ApplicationDidEnterBackground()
        {
            Console.WriteLine("ApplicationStateManager - Application did enter background at " + DateTime.Now);
            ApplicationInBackground = true;
            ApplicationInForeground = false;
            OnApplicationEnteringBackground();
        }

        public virtual void OnApplicationEnteringBackground()
        {
            Console.WriteLine("ApplicationStateManager - OnApplicationEnteringBackground is NOT overriden");
        }
    }
}
