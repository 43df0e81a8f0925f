// Stands in for Plugin.Geolocator.Abstractions.Address: one result of reverse geocoding.
namespace Plugin.Geolocator.Abstractions
{
    public class Address
    {
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string FeatureName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
