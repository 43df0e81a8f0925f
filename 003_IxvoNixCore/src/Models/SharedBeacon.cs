namespace IxvoNix.Core.Models
{
    /// <summary>
    /// A ranged beacon as the scanner reports it: uuid, major and minor as strings, and its
    /// estimated distance.
    /// </summary>
    public class SharedBeacon
    {
        public string Id1 { get; set; }
        public string Id2 { get; set; }
        public string Id3 { get; set; }
        public double Distance { get; set; }
    }
}
