/*
 * Keeps the activity and schedule views current with a Device.StartTimer loop that ticks once per
 * second. RefreshActivies reads the current and next activity from the schedule, re-arms alarms,
 * notifications and background updates, and picks which activity panel to show. Each tick calls
 * UpdateActivityView, which only repaints until the shown activity ends or the next one starts,
 * and then refreshes. The static CancelUpdateThread and ResumeUpdateThread act on the most
 * recently built instance through the shared activeThread flag.
 */
using System;
using common.Core;
using Xamarin.Forms;

namespace galsarex.Core
{
    class ApplicationUpdateThread
    {
        /// <summary>
        /// True while a timer loop is scheduled; clearing it stops the loop, which takes effect at
        /// the next tick.
        /// </summary>
        bool activeThread;

        // Singleton-ish
        static ApplicationUpdateThread instance;

        readonly UI.Menu.Activity.ActivityView activityView;
        readonly UI.Menu.Schedule.ScheduleView scheduleView;

        // Local state
        int threadProcs = 0;

        // Activities
        DaltavioActivity currentActivity;  // Set if we should show a currentActivity
        DaltavioActivity nextActivity;     // Set if we should show a next activity

        public ApplicationUpdateThread(UI.Menu.Activity.ActivityView activityView, UI.Menu.Schedule.ScheduleView scheduleView)
        {
            // The newest instance becomes the target of the static cancel and resume calls.
            instance = this;
            this.activityView = activityView;
            this.scheduleView = scheduleView;
        }

        public void StartUpdateThread()
        {
            // Recalculate alarms, calculate current activity, refresh the UI
            RefreshActivies();

            // The refresh above runs even when the loop is already active, so a repeat call still
            // refreshes everything without starting a second timer.
            if (activeThread)
            {
                // Thread is already active, so we are done
                return;
            }

            Console.WriteLine("ApplicationUpdateThread - Starting new update thread");
            threadProcs = 0;
            activeThread = true;

            // Update the ActivityView and ScheduleView, thus keeping all visible times updated correctly.
            Device.StartTimer(TimeSpan.FromSeconds(1), () => {
                // The view updates on every tick, including the last one that runs after
                // cancellation.
                UpdateActivityView();

                // Backgrounding causes the thread to be cancelled
                if (activeThread && Phone.Instance.ApplicationStateManager.LoggedIn)
                {
                    // Logs every tenth tick: counts 0, 10, 20 and so on.
                    if (threadProcs % 10 == 0)
                    {
                        Console.WriteLine("ApplicationUpdateThread - Active with update count " + threadProcs);
                    }
                    threadProcs++;
                    return true;
                }

                Console.WriteLine("ApplicationUpdateThread - Thread terminated");
                // Clearing the flag when the loop ends lets a later StartUpdateThread start a new
                // loop.
                threadProcs = 0;
                activeThread = false;
                return false;
            });
        }

        public static void CancelUpdateThread()
        {
            Console.WriteLine("ActivityView - Update thread cancelled");
            if (instance != null)
            {
                instance.activeThread = false;
            }
        }

        public static void ResumeUpdateThread()
        {
            if (instance != null)
            {
                instance.StartUpdateThread();
            }
        }

        public void UpdateActivityView()
        {
            // A current activity takes precedence; the next activity is only watched while none is
            // running.
            if (currentActivity != null)
            {
                // Once the clock passes EndTime the cached activity is stale. For example, with an
                // end time of 10:00 a tick at 10:00:01 does a full refresh instead of a repaint.
                if (DateTime.Compare(DateTime.Now, currentActivity.EndTime) > 0)
                {
                    RefreshActivies();
                }
                else
                {
                    activityView.currentActivityContentView.Update(currentActivity);
                    scheduleView.UpdateCurrentActivityScheduleItem(currentActivity);
                }
            }
            else
            {
                if (nextActivity != null)
                {
                    // A result below zero means StartTime has already passed, so the next activity
                    // has become current and needs a refresh.
                    if(DateTime.Compare(nextActivity.StartTime, DateTime.Now) < 0)
                    {
                        RefreshActivies();
                    }
                    else
                    {
                        activityView.nextActivityContentView.Update(nextActivity);
                    }
                }
            }
        }

        public void RefreshActivies()
        {
            Console.WriteLine("ApplicationUpdateThread - Refresh activity called");
            currentActivity = Phone.Instance.DaltavioSchedule.GetCurrentActivity();
            nextActivity = Phone.Instance.DaltavioSchedule.GetNextActivity();

            // Alarms, notifications and background updates are re-armed on every refresh,
            // including each one a tick triggers when an activity starts or ends.
            Phone.Instance.AlarmManager.RefreshAlarms(Phone.Instance);
            Phone.Instance.NotificationManager.SetupNotifications();
            Phone.Instance.BackgroundUpdateManager.SetupBackgroundUpdates();


            // Only one panel is shown: the current activity, else the next one, else the empty
            // state.
            if (currentActivity != null)
            {
                Console.WriteLine("ApplicationUpdateThread - Show current activity");
                activityView.ShowCurrentActivity(currentActivity);
            }
            else if (nextActivity != null)
            {
                Console.WriteLine("ApplicationUpdateThread - Show next activity");
                activityView.ShowNextActivity(nextActivity);
            }
            else
            {
                Console.WriteLine("ApplicationUpdateThread - Show no activity");
                activityView.ShowNoActivity();
            }

            scheduleView.AdjustTextAlignments();
        }

        public void ReloadScheduleView()
        {
            scheduleView.Refresh();
        }
    }
}
