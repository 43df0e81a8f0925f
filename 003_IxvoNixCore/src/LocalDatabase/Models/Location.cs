/*
 * Local SQLite row for a location, made from the core Location by an explicit cast that copies all
 * six fields.
 */
using SQLite;

namespace IxvoNix.Core.LocalDatabase.Models
{
    public class Location
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// Nullable, so a row can be stored without a distance; the cast keeps a null as null.
        /// </summary>
        public double? Distance { get; set; }

        public static explicit operator Location(Core.Models.Location v)
        {
            return new Location()
            {
                Id = v.Id,
                Address = v.Address,
                Latitude = v.Latitude,
                Longitude = v.Longitude,
                Name = v.Name,
                Distance = v.Distance
            };
        }
    }
}
