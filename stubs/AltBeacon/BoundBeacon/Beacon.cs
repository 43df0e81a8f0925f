// Stand-in for AltBeaconOrg.BoundBeacon.Beacon of the AltBeacon library binding: a beacon the phone
// sees, with its three identifiers and its estimated distance in metres.
using System.Collections.Generic;

namespace AltBeaconOrg.BoundBeacon
{
	public class Beacon : Java.Lang.Object
	{
		/// <summary>
		/// Used by the host (through the lookup of "org/altbeacon/beacon/Beacon") for a beacon it
		/// puts in range: the UUID, major and minor, and the distance in metres.
		/// </summary>
		public Beacon(string id1, string id2, string id3, double distance)
		{
			Identifiers = new List<Identifier> { Identifier.Parse(id1), Identifier.Parse(id2), Identifier.Parse(id3) };
			Distance = distance;
		}

		public IList<Identifier> Identifiers { get; }
		public Identifier Id1 => Identifiers[0];
		public Identifier Id2 => Identifiers[1];
		public Identifier Id3 => Identifiers[2];
		public double Distance { get; }

		public override string ToString() => "id1: " + Id1 + " id2: " + Id2 + " id3: " + Id3;
	}
}
