namespace IxvoNix.Core.Models
{
    /// <summary>
    /// One server setting, found by its Key.
    /// </summary>
    public class Configuration : Entity
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
