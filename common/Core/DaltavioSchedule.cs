/*
 * Holds the device's in-memory list of activities as a process-wide singleton and answers
 * time-based queries against it. The list arrives from the repository through LoadStoredSchedule
 * or from callers through SetSchedule. AddActivity, DeleteActivity and ClearSchedule change it and
 * write it back through Persist. The current and next lookups walk the list in stored order and
 * ask the device's FeedbackManager about early starts and ends, so their answers depend on the
 * list order that AddActivity keeps sorted by StartTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using common.Storage;

namespace common.Core
{
    internal class DaltavioSchedule
    {

        /// <summary>
        /// Assigned both by the constructor and by Instance, and never reset, so one schedule lives
        /// for the whole process.
        /// </summary>
        private static DaltavioSchedule instance;
        private CurrentDevice device;

        private List<DaltavioActivity> schedule;

        /// <summary>
        /// Raised by every SetSchedule call, including loads through LoadStoredSchedule; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool UpdatedSchedule = true; // Indicates whether the schedule has changed


        private DaltavioSchedule(CurrentDevice currentDevice)
        {
            instance = this;
            device = currentDevice;
        }

        /// <summary>
        /// Only the device passed on the first call is kept; devices passed on later calls are
        /// ignored.
        /// </summary>
        public static DaltavioSchedule Instance(CurrentDevice currentDevice)
        {
            if (instance == null)
            {
                instance = new DaltavioSchedule(currentDevice);
            }
            return instance;
        }


        // ############################################ Setters ########################################################### 


        public void SetSchedule(List<DaltavioActivity> newSchedule){
            UpdatedSchedule = true;

            // Stores the caller's list reference as-is without sorting or persisting it, so later
            // changes the caller makes to that list show up here.
            schedule = newSchedule;
        }



        public void ClearSchedule(){
            // Unlike SetSchedule, this persists at once and leaves UpdatedSchedule unchanged.
            schedule = new List<DaltavioActivity>();
            Persist();
        }





        // ############################################ Persistence ########################################################### 



        public void Persist()
        {
            device.Repository.SaveSchedule(schedule);
        }

        public void LoadStoredSchedule(Boolean replaceCurrent)
        {
            // The stored copy is loaded when forced or when nothing is held yet. For example, with
            // replaceCurrent false and three activities in memory, the in-memory list is kept.
            if (replaceCurrent || schedule == null || schedule.Count == 0)
            {
                List<DaltavioActivity> storedSchedule = device.Repository.LoadSchedule();
                SetSchedule(storedSchedule);
            }
        }








        // ############################################ Getters ########################################################### 





        public DaltavioActivity GetActivityById(string activityId)
        {

            if (schedule == null)
            {
                return null;
            }

            foreach (DaltavioActivity activity in schedule) {

                // Returns the first activity whose id matches, or null when none does.
                if (activity.ActivityId.Equals(activityId))
                {
                    return activity;
                }

            }
            return null;
        }



        public DaltavioActivity GetCurrentActivity()
        {
            return GetActivityByDateTime(DateTime.Now);
        }


        public DaltavioActivity GetNextActivity()
        {
            return GetNextActivityByDateTime(DateTime.Now);
        }



        public DaltavioActivity GetActivityByDateTime(DateTime time)
        {
            if (schedule == null)
            {
                return null;
            }

            foreach (DaltavioActivity daltavioActivity in schedule)
            {
                DateTime activityStart = daltavioActivity.StartTime;
                DateTime activityEnd = daltavioActivity.EndTime;

                // If this activity was early ended, it is no longer displayed on the watch
                if (DateTime.Compare(activityStart, time) <= 0 && DateTime.Compare(time, activityEnd) <= 0 // inside activity interval
                    && !device.FeedbackManager.IsActivityEarlyEnded(daltavioActivity))  // not early ended
                {
                    return daltavioActivity;
                }

                // Activity has been early started and not early ended. Therefore, it may still appear on watches
                else if (DateTime.Compare(time, activityEnd) <= 0 &&
                         device.FeedbackManager.IsActivityEarlyStarted(daltavioActivity) && 
                        !device.FeedbackManager.IsActivityEarlyEnded(daltavioActivity))
                {
                    return daltavioActivity;
                }
            }
            return null;
        }



        public DaltavioActivity GetNextActivityByDateTime(DateTime dateTime)
        {
            if (schedule == null)
            {
                return null;
            }

            foreach (DaltavioActivity daltavioActivity in schedule)
            {
                DateTime activityStart = daltavioActivity.StartTime;

                // Skips activities already early-started, which GetActivityByDateTime's second
                // branch treats as current, and returns the first remaining one in list order that
                // starts at or after the given time.
                if (DateTime.Compare(dateTime, activityStart) <= 0 && !device.FeedbackManager.IsActivityEarlyStarted(daltavioActivity))
                {
                    return daltavioActivity;
                }
            }

            return null;
        }







        public List<DaltavioActivity> GetActivitiesForToday()
        {
            var result = new List<DaltavioActivity>();
            if (schedule == null)
            {
                return result;
            }

            foreach (DaltavioActivity activity in schedule)
            {
                // Matches on the start's calendar date only, so an activity that began yesterday
                // and runs into today is excluded.
                if (activity.StartTime.Date == DateTime.Today)
                {
                    result.Add(activity);
                }
            }
            return result;
        }



        /// <summary>
        /// Picks activities by repeated minimum search. Example: with future-ending activities
        /// starting at 10:00, 09:00 and 11:00 and activityCount 2, the result is [09:00, 10:00].
        /// Activities already running are included because their end is still ahead.
        /// </summary>
        public List<DaltavioActivity> GetFollowingActivities(int activityCount)
        {

            List<DaltavioActivity> resultList = new List<DaltavioActivity>();
            List<DaltavioActivity> futureActivities = GetFutureEndingActivities();

            for (int i = 0; i < activityCount; i++)
            {

                // When fewer activities remain than requested, a shorter list is returned; an
                // activityCount of zero or less gives an empty list.
                if (futureActivities.Count == 0)
                {
                    return resultList;
                }


                // Simple method to pick out the next one or two activities
                DaltavioActivity earliestStartTimeActivity = null;
                foreach (DaltavioActivity daltavioActivity in futureActivities)
                {
                    // The strict comparison keeps the first entry in list order when two start
                    // times are equal.
                    if (earliestStartTimeActivity == null || daltavioActivity.StartTime < earliestStartTimeActivity.StartTime)
                    {
                        earliestStartTimeActivity = daltavioActivity;
                    }
                }
                resultList.Add(earliestStartTimeActivity);
                // Removes the item only from the local list that ToList produced, so the stored
                // schedule is not changed.
                futureActivities.Remove(earliestStartTimeActivity);
            }

            return resultList;
        }






        // Return all future activities which end after now.
        // This includes coutrent and future activities.
        private List<DaltavioActivity> GetFutureEndingActivities()
        {
            if (schedule == null)
            {
                return Enumerable.Empty<DaltavioActivity>().ToList();
            }


            // Compares the scheduled EndTime with now, strictly, and ignores any early-end
            // correction.
            return schedule.Where(s => s.EndTime > DateTime.Now).ToList();
        }



        public List<DaltavioActivity> GetAllActivities()
        {
            var result = new List<DaltavioActivity>();
            if (schedule == null)
            {
                return result;
            }

            // Returns a new list holding the same activity objects, so adding or removing items
            // does not touch the schedule, but editing an activity does.
            foreach (DaltavioActivity activity in schedule)
            {
                result.Add(activity);
            }

            return result;
        }



        public void PrintActivitesForToday()
        {
            List<DaltavioActivity> activities = GetActivitiesForToday();
            foreach (DaltavioActivity activity in activities)
            {
                activity.Print();
            }
        }







        // #################################### Add, remove and edit activity ########################################



        public void AddActivity(DaltavioActivity activity)
        {
            // Only allow to save activities within time span around today
            if (activity.StartTime > DateTime.Now.AddDays(1) || activity.EndTime < DateTime.Now.AddDays(-1)){
                Console.WriteLine("DaltavioSchedule - Add activity skipped in Daltavio Schedule as the activity time does not match");
                return;
            }



            if (schedule == null)
            {
                schedule = new List<DaltavioActivity>();
            }

            schedule.Add(activity);


            // Sort schedule by start time. OrderBy in LINQ is implemented as a stable sort
            schedule = schedule.OrderBy(a => a.StartTime).ToList();

            Persist();
        }



        public void EditActivity(DaltavioActivity activityToEdit, Boolean editRepeats)
        {
            Console.WriteLine("To be implemented");
        }


        public void DeleteActivity(DaltavioActivity activityToDelete, Boolean deleteRepeats)
        {
            if (schedule == null)
            {
                return;
            }

            // Matches are collected first and removed afterwards, because removing from schedule
            // inside its own foreach would throw InvalidOperationException.
            List<DaltavioActivity> activitiesToDelete = new List<DaltavioActivity>();


            // Find all activities
            foreach (DaltavioActivity activity in schedule)
            {

                // Delete all repeats of this activity
                if (deleteRepeats && activity.OriginalActivityId == activityToDelete.OriginalActivityId)
                {
                    activitiesToDelete.Add(activity);
                }

                // Delete only this particular activity
                else if (activity.ActivityId == activityToDelete.ActivityId)
                {
                    activitiesToDelete.Add(activity);
                }
            }


            // Delete the activities
            foreach (DaltavioActivity activity in activitiesToDelete)
            {
                schedule.Remove(activity);
            }


            Persist();
        }
    }
}
