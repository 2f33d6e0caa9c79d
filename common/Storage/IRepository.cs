/*
 * Declares the storage contract for schedules, feedback, questions, profiles, images, identifiers,
 * tokens and user settings. Each kind of data has a Save and Load pair, and images also have a
 * HasImage check. AndroidWearSyncManager reads the access and refresh tokens through this
 * interface when it answers a watch login request.
 */
using System.Collections.Generic;
using common.Core;

namespace common.Storage
{
    interface IRepository
    {
        void SaveSchedule(List<DaltavioActivity> schedule);
  
        List<DaltavioActivity> LoadSchedule();

        void SaveFeedbackItems(List<FeedbackItem> feedbackItems);
  
        List<FeedbackItem> LoadFeedbackItems();

        void SaveQuestions(List<DaltavioQuestion> questions);
  
        List<DaltavioQuestion> LoadQuestions();

        void SaveProfiles(List<Profile> profiles);

        List<Profile> LoadProfiles();

        /// <summary>
        /// Stores only the identifier of the current profile, not the profile itself, which is kept
        /// separately by SaveProfiles.
        /// </summary>
        void SaveCurrentProfileID(string currentProfile);

        string LoadCurrentProfileID();

        void SaveUserEmail(string userEmail);

        string LoadUserEmail();

        /// <summary>
        /// Images are stored as raw bytes under their id, and LoadImageAsBytes and HasImage look
        /// them up by the same id.
        /// </summary>
        void SaveImageAsBytes(string imageId, byte[] imageAsByteArray);

        byte[] LoadImageAsBytes(string imageId);

        /// <summary>
        /// Check if Repository contains a specific image
        /// </summary>
        /// <returns><c>true</c>, if the image is stored, <c>false</c> otherwise.</returns>
        /// <param name="imageId">Pictogram  Id.</param>
        bool HasImage(string imageId);

        void SaveSyncID(string syncID);

        string LoadSyncID();

        void SaveDeviceToken(string deviceToken);

        string LoadDeviceToken();

        void SaveAccessToken(string accessToken);

        string LoadAccessToken();

        void SaveRefreshToken(string refreshToken);

        string LoadRefreshToken();

        void SaveUserSettings(UserSettings userSettings);

        UserSettings LoadUserSettings();
    }
}
