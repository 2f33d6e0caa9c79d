/*
 * Abstract contract for storing access, refresh, device and debug tokens plus named string values
 * through an indexer; RepositoryPhone's token methods call these members on
 * Phone.Instance.SecureSettings.
 */
namespace galsarex.Storage
{
    abstract class SecureSettings
    {
        public abstract void SaveAccessToken(string accessToken);
        public abstract string LoadAccessToken();
        
        public abstract void SaveRefreshToken(string refreshToken);
        public abstract string LoadRefreshToken();

        public abstract void SaveDeviceToken(string token);
        public abstract string GetDeviceToken();


        public abstract void SaveDebugToken(string token);
        public abstract string GetDebugToken();

        public abstract string this[string name] { get; set; }

    }
}
