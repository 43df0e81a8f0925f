using SQLite;

namespace IxvoNix.Core.LocalDatabase.Models
{
    /// <summary>
    /// A push tag (an alarm group's tag) the phone is registered for.
    /// </summary>
    public class Tag
    {
        [PrimaryKey]
        public string Name { get; set; }
    }
}
