/*
 * Singleton connectivity check used before every network step in the other managers.
 */
namespace common.WebSync
{
    class NetworkStatusManager
    {
        static NetworkStatusManager instance;
        CurrentDevice device;

        NetworkStatusManager(CurrentDevice currentDevice)
        {
            instance = this;
            device = currentDevice;
        }

        public static NetworkStatusManager Instance(CurrentDevice currentDevice)
        {
            if(instance == null)
            {
                instance = new NetworkStatusManager(currentDevice);
            }
            return instance;
        }

        /// <summary>
        /// Returns true unconditionally, and because Instance always builds this class itself,
        /// every offline branch that consults it is skipped.
        /// </summary>
        public virtual bool ConnectedToInternet()
        {
            return true;
        }
    }
}
