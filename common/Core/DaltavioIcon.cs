/*
 * Describes an icon record with its id, name, location, owning profile, tags and flags, and treats
 * public icons as standard icons.
 */
namespace common.Core
{
    public class DaltavioIcon
    {
        public string IconId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string Profile { get; set; }
        public string ProfileId { get; set; }
        public string Tags { get; set; }
        public bool Public { get; set; }
        public string Extension { get; set; }
        public bool Deleted { get; set; }

        public bool IsStandardIcon() {
            return Public;
        }
    }
}
