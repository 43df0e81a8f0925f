// Stands in for Plugin.Geolocator.Abstractions.Address: one result of reverse geocoding.
namespace Plugin.Geolocator.Abstractions
{
    public class Address
    {
        public string Thoroughfare { get; set; }
        public string SubThoroughfare { get; set; }
        public string PostalCode { get; set; }
        public string FeatureName { get; set; }
        public string Locality { get; set; }
        public string CountryName { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
