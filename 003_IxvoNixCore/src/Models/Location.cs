/*
 * Stores a named place with coordinates, an address, an optional distance and the alarms raised
 * there. An explicit conversion builds it from the local database record.
 */
using System.Collections.Generic;

namespace IxvoNix.Core.Models
{
    public class Location : Entity
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Address { get; set; }
        public double? Distance { get; set; }
        public List<Alarm> Alarms { get; set; }

        /// <summary>
        /// Copies scalar fields and the nullable Distance; Alarms is left null.
        /// </summary>
        public static explicit operator Location(LocalDatabase.Models.Location v)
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
