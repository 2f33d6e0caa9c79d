/*
 * Keeps an admin-mode flag in the app's property dictionary and wraps the server calls that
 * create, delete and update activities. Each activity method awaits an HTTP helper and, on
 * failure, shows an alert banner unless the caller suppressed it, then returns false. On success
 * it schedules SyncManager.OnApplicationSync on a 50 ms one-shot timer and returns true, often
 * after a hint banner. Updates either send one server update or rebuild the activity: delete the
 * old entry, give it fresh ids, then add it again. Instance() creates the single object lazily on
 * first use.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using common.Core;
using galsarex.HttpCalls;
using galsarex.translation;
using galsarex.UI;
using galsarex.UI.Banner;
using Xamarin.Forms;

namespace galsarex.Core
{
    public class AdminManager
    {
        // Properties
        private static AdminManager instance = null;
        /// <summary>
        /// Key for the flag in Application.Current.Properties; the value is stored as the string
        /// "true" or "false", not as a bool.
        /// </summary>
        private readonly string isAdminUserKey = "daltavio.isAdminUserKey";


        // Singleton
        public static AdminManager Instance()
        {
            if(instance == null)
            {
                instance = new AdminManager();
            }

            return instance;
        }

        // Public interface
        public Boolean IsAdminUser()
        {
            // With no stored value the method returns true, so the app reports admin mode until
            // SetAdminUser has written a value.
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey(isAdminUserKey))
            {
                // The `as String` cast yields null for a non-string value; null is not equal to
                // "true", so such a value reads as false.
                var isAdminUser = Xamarin.Forms.Application.Current.Properties[isAdminUserKey] as String;
                return isAdminUser == "true";
            }
            else
            {
                return true;
            }
        }

        public void SetAdminUser(Boolean isAdminUser)
        {
            // Add on the property dictionary throws for a key that is already present, so any old
            // entry is removed before the new value is added.
            if(Xamarin.Forms.Application.Current.Properties.ContainsKey(isAdminUserKey))
            {
                Xamarin.Forms.Application.Current.Properties.Remove(isAdminUserKey);
            }

            if(isAdminUser)
            {
                Xamarin.Forms.Application.Current.Properties.Add(isAdminUserKey, "true");
            }
            else
            {
                Xamarin.Forms.Application.Current.Properties.Add(isAdminUserKey, "false");
            }
        }

        /// <summary>
        /// Wraps the single activity in a one-element list so that single and bulk deletes share
        /// the same failure banner and resync handling.
        /// </summary>
        internal async Task<bool> DeleteDaltavioActivity(common.Core.DaltavioActivity activity, bool deleteRepeats, bool showBanner = true)
        {
            var activities = new List<common.Core.DaltavioActivity>();
            activities.Add(activity);
            return await DeleteDaltavioActivities(activities, deleteRepeats, showBanner);
        }

        internal async Task<bool> DeleteDaltavioActivities(List<common.Core.DaltavioActivity> activities, bool deleteRepeats, bool showBanner)
        {
            bool success;

            // deleteRepeats selects the server call: true removes the activities together with
            // their repeats, false removes only the listed entries.
            if(deleteRepeats)
            {
                success = await HttpDeleteActivity.DeleteActivitiesAndRepeats(activities);
            }
            else
            {
                success = await HttpDeleteActivity.DeleteActivitiesWithoutRepeats(activities);
            }

            if (!success)
            {
                // A successful delete shows no hint banner, so on failure this alert is the only
                // feedback; callers passing false, such as the update path, show their own message
                // instead.
                if (showBanner)
                {
                    BannerViewManager.ShowMessage(AppResource.Phone_Alert_ActivityDeleted_Failed, BannerViewManager.BannerType.Alert);
                }
                return false;
            }

            // We do this in a time, since we are coming from a UIThread, and SyncManager.OnApplicationSync calls code that touch the UI
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () => {
                SyncManager.OnApplicationSync();
                // Returning false stops Device.StartTimer after this single call, so each
                // successful operation triggers exactly one sync from this method.
                return false;
            });

            return true;
        }

        /// <summary>
        /// showBanner only controls the failure alert; the "created" hint banner below is shown on
        /// every success.
        /// </summary>
        internal async Task<bool> CreateDaltavioActivity(common.Core.DaltavioActivity activity, bool showBanner = true)
        {
            var success = await HttpAddActivity.AddActivity(activity);

            if (!success)
            {
                if (showBanner)
                {
                    BannerViewManager.ShowMessage(AppResource.Phone_Alert_ActivityCreated_Failed, BannerViewManager.BannerType.Alert);
                }
                return false;
            }

            // We do this in a time, since we are coming from a UIThread, and SyncManager.OnApplicationSync calls code that touch the UI
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () => {
                SyncManager.OnApplicationSync();
                return false;
            });

            BannerViewManager.ShowMessage(AppResource.Phone_Hint_ActivityCreated, BannerViewManager.BannerType.Hint);

            return true;
        }

        /// <summary>
        /// Turns a single activity into a repeating one by deleting it with its repeats and adding
        /// it again under new ids, rather than editing the server record in place.
        /// </summary>
        internal async Task<bool> UpdateDaltavioActivityNonrepeatToRepeat(common.Core.DaltavioActivity updatedActivity)
        {
            // A failed delete stops here, so the activity is not created a second time.
            var success = await DeleteDaltavioActivity(updatedActivity, true, false);
            if (!success)
            {
                BannerViewManager.ShowMessage(AppResource.Phone_Alert_ActivityUpdated_Failed, BannerViewManager.BannerType.Alert);
                return false;
            }
            // These writes change the caller's object; the schedule gets its own fresh id and
            // OriginalActivityId is set to the same value as the new ActivityId.
            updatedActivity.ActivityId = common.Tools.UniqueID.GenerateUniqueID();
            updatedActivity.OriginalActivityId = updatedActivity.ActivityId;
            updatedActivity.ActivitySchedule.ActivityScheduleId = common.Tools.UniqueID.GenerateUniqueID();
            // Banner is suppressed here so only the update message below is shown;
            // CreateDaltavioActivity has already scheduled one resync on success.
            success = await CreateDaltavioActivity(updatedActivity, false);

            if (!success)
            {
                BannerViewManager.ShowMessage(AppResource.Phone_Alert_ActivityUpdated_Failed, BannerViewManager.BannerType.Alert);
                return false;
            }

            // We do this in a time, since we are coming from a UIThread, and SyncManager.OnApplicationSync calls code that touch the UI
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () => {
                SyncManager.OnApplicationSync();
                return false;
            });

            BannerViewManager.ShowMessage(AppResource.Phone_Hint_ActivityUpdated, BannerViewManager.BannerType.Hint);
            return true;
        }

        /// <summary>
        /// A series-wide edit, or any edit of a non-repeating activity, goes through one server
        /// update. Only updateRepeats=false on a repeating activity takes the else branch, which
        /// splits that occurrence off.
        /// </summary>
        internal async Task<bool> UpdateDaltavioActivity(common.Core.DaltavioActivity updatedActivity, bool updateRepeats)
        {
            bool success = false;

            if (updateRepeats || !updatedActivity.IsRepeating())
            {
                Console.WriteLine("AdminManager - Update activity with repeats");
                success = await UpdateAllDaltavioActivities(updatedActivity);
            }
            else
            {
                Console.WriteLine("AdminManager - Update activity without repeats");
                success = await UpdateDaltavioActivityWithoutRepeats(updatedActivity);
            }

            if(!success)
            {
                BannerViewManager.ShowMessage(AppResource.Phone_Alert_ActivityUpdated_Failed, BannerViewManager.BannerType.Alert);
                return false;
            }

            // We do this in a time, since we are coming from a UIThread, and SyncManager.OnApplicationSync calls code that touch the UI
            Device.StartTimer(TimeSpan.FromMilliseconds(50), () => {
                SyncManager.OnApplicationSync();
                return false;
            });

            BannerViewManager.ShowMessage(AppResource.Phone_Hint_ActivityUpdated, BannerViewManager.BannerType.Hint);
            return true;
        }

        private async Task<bool> UpdateAllDaltavioActivities(common.Core.DaltavioActivity updatedActivity)
        {
            return await HttpAddActivity.UpdateActivity(updatedActivity);
        }

        /// <summary>
        /// Detaches one occurrence from its series by deleting only this entry, then adding it back
        /// as a standalone activity. If the delete fails, nothing is added; if the add fails, the
        /// occurrence stays deleted on the server.
        /// </summary>
        private async Task<bool> UpdateDaltavioActivityWithoutRepeats(common.Core.DaltavioActivity updatedActivity)
        {
            var activities = new List<common.Core.DaltavioActivity>();
            activities.Add(updatedActivity);
            var success = await HttpDeleteActivity.DeleteActivitiesWithoutRepeats(activities);

            if (!success)
            {
                return false;
            }

            // The caller's object is changed in place, so it carries the new ids even when the add
            // below fails.
            updatedActivity.ActivityId = common.Tools.UniqueID.GenerateUniqueID();
            updatedActivity.OriginalActivityId = updatedActivity.ActivityId;
            updatedActivity.ActivitySchedule.ActivityScheduleId = common.Tools.UniqueID.GenerateUniqueID();
            // The re-added copy has no end date (EndDate is DateTime.MaxValue) and uses NoRepeat,
            // so it stands alone outside the series.
            updatedActivity.ActivitySchedule.EnableEndDate = false;
            updatedActivity.ActivitySchedule.EndDate = DateTime.MaxValue;
            updatedActivity.ActivitySchedule.RepeatSettings = common.Core.DaltavioActivity.RepeatSettings.NoRepeat;
            success = await HttpAddActivity.AddActivity(updatedActivity);

            return success;
        }
    }
}
