/*
 * Tracks the device's list of profiles and which one is current, as a process-wide singleton
 * backed by the repository. The constructor loads both once through UpdateProfileManager. Sync
 * code replaces the list through UpdateProfileManagerFromSync or UpdateProfileManagerByList, which
 * also move the current profile when it no longer exists. The current profile's settings are
 * cached in memory, fetched through the web API when missing or when the current profile has
 * changed, and stored through SetCurrentProfileSettings.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using common.Tools;

namespace common.Core
{
    internal class ProfileManager
    {
        private static ProfileManager instance;

        private CurrentDevice device;

        private List<Profile> profiles;
        private Profile currentProfile;
        private ProfileSettings currentProfileSettings;

        private ProfileManager(CurrentDevice device)
        {
            this.device = device;
            UpdateProfileManager();
        }

        /// <summary>
        /// Only the device given on the first call is used; later arguments are ignored.
        /// </summary>
        public static ProfileManager Instance(CurrentDevice device)
        {
            if (instance == null)
            {
                instance = new ProfileManager(device);
            }
            return instance;
        }

        //Loads available profiles and current profile from device
        public void UpdateProfileManager()
        {
            this.profiles = device.Repository.LoadProfiles();
            String profileId = device.Repository.LoadCurrentProfileID();

            System.Console.WriteLine("ProfileManager - Loading current profile with id " + profileId + " profiles size " + profiles.Count);
            // The current profile is chosen only while none is set; on later calls the list is
            // refreshed but the current profile stays as it is.
            if (currentProfile == null)
            {
                if (profileId != null){
                    foreach (Profile p in profiles){
                        // If the stored id matches no loaded profile, the current profile stays
                        // null.
                        if (p.ProfileId.Equals(profileId)){
                            System.Console.WriteLine("ProfileManager - Loading current profile with name " + p.ProfileName);
                            currentProfile = p;
                            return;
                        }
                    }
                }
                else if (profiles.Count > 0){
                    currentProfile = profiles[0];
                    UpdateCurrentProfile(currentProfile);
                }
            }    
        }


        // Sets current profile managers current profile by profileId, assuming it is among the available stored profiles
        public void UpdateCurrentProfile(string profileId) {
            // A linear search by id; an unknown id only logs a warning and leaves the current
            // profile unchanged.
            foreach (Profile p in profiles){
                if (profileId.Equals(p.ProfileId)){
                    UpdateCurrentProfile(p);
                    return;
                }
            }

            System.Console.WriteLine("Warning in ProfileManager with update current profile by profileId \"" + profileId + "\" " +
                "was not found among stored profiles");
        }


        // Sets current profile managers current profile and stores its id
        public void UpdateCurrentProfile(Profile profile){

            // This is a reference comparison, so a different Profile object with the same id is
            // still set and saved.
            if(currentProfile != null && profile == currentProfile){
                System.Console.WriteLine("ProfileManager - Update request to already set profile with id " + profile.ProfileId + " and name " + profile.ProfileName +
                                 " - Update skipped");
                return;
            }


            currentProfile = profile;
            System.Console.WriteLine("ProfileManager - Saving current profile with id " + profile.ProfileId + " with name " +
                profile.ProfileName + " - Main view updated");

            device.Repository.SaveCurrentProfileID(profile.ProfileId);

        }


        public string GetCurrentProfileId() {
            if (currentProfile == null){
                return null;
            }
            return currentProfile.ProfileId;
        }


        public string GetCurrentProfileName() {
            if (currentProfile == null) {
                return "";
            }
            return currentProfile.ProfileName;
        }


        public Profile GetCurrentProfile() {
            return this.currentProfile;
        }
        public List<Profile> GetProfiles() {

            // Returns the internal list itself, so callers that modify it change the manager's
            // state.
            return profiles;
        }

        public void ClearProfileManager()
        {
            // Clears both the stored and the in-memory state, including the cached settings, so
            // the next GetCurrentProfileSettings fetches again.
            device.Repository.SaveProfiles(new List<Profile>());
            device.Repository.SaveCurrentProfileID("");
            profiles = new List<Profile>();
            currentProfile = null;
            currentProfileSettings = null;
        }




        // ############################################ Update profiles ########################################################### 




        public void UpdateProfileManagerFromSync(string json){

            // The JSON is parsed by JsonConverter and then handled exactly like a list passed to
            // UpdateProfileManagerByList.
            UpdateProfileManagerByList(JsonConverter.JsonToProfileList(json));
        }



        public void UpdateProfileManagerByList(List<Profile> newProfiles) {

            // The new list is saved to the repository before it replaces the in-memory list.
            device.Repository.SaveProfiles(newProfiles);
            this.profiles = newProfiles;

            //Set initial profile if no current profile was set, and profiles exist
            if (this.currentProfile == null){
                // Example: with no current profile and a new list of [P1, P2], P1 becomes current
                // and its id is saved; with an empty list, the method returns with no current
                // profile.
                if (profiles.Count > 0){
                    currentProfile = profiles[0];
                    device.Repository.SaveCurrentProfileID(currentProfile.ProfileId); 
                }
                else{
                    return;
                }
            }

            // If profile was available before, just return, all is fine.
            foreach (Profile p in profiles){
                // Matching is by ProfileId, so the existing currentProfile object is kept even
                // when the new list holds a different instance with that id.
                if (p.ProfileId.Equals(currentProfile.ProfileId)){
                    return;
                }
            }

            // If current profile is no longer in profile list, set new profile to the first one,
            // or null if none exist
            if(profiles.Count > 0){
                currentProfile = profiles[0];
                device.Repository.SaveCurrentProfileID(currentProfile.ProfileId);
            }
            else {
                currentProfile = null;
            }

        
        }





        // ############################################ Sync event ########################################################### 



        public void AssignSyncIdToProfile(string profileId, string syncId){

            // Performance improvement, as sync id is often assigned to current profile
            if(currentProfile != null && currentProfile.ProfileId.Equals(profileId)){
                // This writes to the currentProfile object directly, without looking it up in the
                // profile list.
                currentProfile.SyncId = syncId;
                return;
            }

            foreach (Profile p in profiles) {
                if (p.ProfileId.Equals(profileId)){
                    p.SyncId = syncId;
                    return;
                }
            }

            // An unknown profile id is only logged, and no sync id is stored.
            System.Console.WriteLine("ProfileManager - Error in AssignSyncIdToProfile. ProfileId " + profileId + " not found");
        }
        


        public string GetSyncIdForCurrentProfile(){
            if (currentProfile.SyncId == null){
                // A null SyncId is returned as an empty string, so callers always get a string.
                return "";
            }

            return currentProfile.SyncId;
        }


        public string GetProfileName(string profileId){
            if (profiles == null){
                return "";
            }

            foreach (Profile p in profiles){
                if (p.ProfileId.Equals(profileId)){
                    return p.ProfileName;
                }
            }

            // Returns an empty string both for an unknown id and when no profile list is loaded.
            return "";
        }



        // ############################################ Asynchronous getters ########################################################### 



        public async Task<ProfileSettings> GetCurrentProfileSettings(){

            // A fetch is needed when nothing is cached or the cached settings belong to another
            // profile, for example right after the current profile is switched.
            if (currentProfileSettings == null || currentProfileSettings.ProfileId != GetCurrentProfileId()){

                bool success = await device.WebApiManager.UpdateProfileSettings(10);

                if (!success){
                    System.Console.WriteLine("ProfileManager - Failed to update profile settings. Returning null");
                    // On failure this returns null even when settings for another profile were
                    // cached.
                    return null;
                }
            }

            // This method never assigns currentProfileSettings itself; within this class, only
            // SetCurrentProfileSettings and ClearProfileManager write it.
            return currentProfileSettings;
        }


        public void SetCurrentProfileSettings(ProfileSettings profileSettings){
            currentProfileSettings = profileSettings;
        } 




    }
}
