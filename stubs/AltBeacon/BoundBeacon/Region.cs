// Stand-in for AltBeaconOrg.BoundBeacon.Region of the AltBeacon library binding: a named set of
// beacons; a null identifier matches any value.
namespace AltBeaconOrg.BoundBeacon
{
	public class Region : Java.Lang.Object
	{
		readonly Identifier[] identifiers;

		public Region(string uniqueId, Identifier id1, Identifier id2, Identifier id3)
		{
			UniqueId = uniqueId;
			identifiers = new[] { id1, id2, id3 };
		}

		public string UniqueId { get; }

		public bool MatchesBeacon(Beacon beacon)
		{
			Identifier[] beaconIds = { beacon.Id1, beacon.Id2, beacon.Id3 };
			for (int i = 0; i < identifiers.Length; i++)
			{
				if (identifiers[i] != null && !identifiers[i].Equals(beaconIds[i]))
					return false;
			}
			return true;
		}
	}
}
