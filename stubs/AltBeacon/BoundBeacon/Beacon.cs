// Stand-in for AltBeaconOrg.BoundBeacon.Beacon of the AltBeacon library binding: a beacon the phone
// sees, with its three identifiers and its estimated distance in metres.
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
			Id1 = Identifier.Parse(id1);
			Id2 = Identifier.Parse(id2);
			Id3 = Identifier.Parse(id3);
			Distance = distance;
		}

		public Identifier Id1 { get; }
		public Identifier Id2 { get; }
		public Identifier Id3 { get; }
		public double Distance { get; }
	}
}
