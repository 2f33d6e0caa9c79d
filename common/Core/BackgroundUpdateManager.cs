/*
 * Declares the abstract set-up, cancel and handle calls for background updates.
 */
namespace common.Core
{
    abstract class BackgroundUpdateManager
    {
        public abstract void SetupBackgroundUpdates();
        public abstract void CancelBackgroundUpdates();
        public abstract void OnBackgroundUpdate();
    }
}
