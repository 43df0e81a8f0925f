/*
 * Describes a phone by name, operating system and version, unique id and owning user.
 */
namespace IxvoNix.Core.Models
{
    public class Device : Entity
    {
        public string Name { get; set; }
        public string Os { get; set; }
        public string OsVersion { get; set; }
        public string UniqueId { get; set; }
        public string UserId { get; set; }
    }
}
