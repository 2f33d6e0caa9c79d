/*
 * Plain record of a profile's id, display name and sync id.
 */
namespace common.Core
{
    class Profile
    {
        public string ProfileId { get; set; }
        public string ProfileName { get; set; }
        public string SyncId;
    }
}
