// Stand-in for AltBeaconOrg.BoundBeacon.Identifier of the AltBeacon library binding: one beacon
// identifier, a 16-byte UUID or a 2-byte number (major, minor), printed as the library prints them.
using System;
using System.Globalization;

namespace AltBeaconOrg.BoundBeacon
{
	public class Identifier : Java.Lang.Object
	{
		readonly string value;

		Identifier(string value)
		{
			this.value = value;
		}

		public static Identifier Parse(string stringValue)
		{
			if (Guid.TryParse(stringValue, out Guid uuid))
				return new Identifier(uuid.ToString());
			if (int.TryParse(stringValue, NumberStyles.None, CultureInfo.InvariantCulture, out int number) && number <= 0xFFFF)
				return new Identifier(number.ToString(CultureInfo.InvariantCulture));
			throw new ArgumentException("Unable to parse Identifier: " + stringValue);
		}

		public override bool Equals(object obj) => obj is Identifier other && other.value == value;

		public override int GetHashCode() => value.GetHashCode();

		public override string ToString() => value;
	}
}
