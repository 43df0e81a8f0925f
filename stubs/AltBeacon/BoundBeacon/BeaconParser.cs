// Stand-in for AltBeaconOrg.BoundBeacon.BeaconParser of the AltBeacon library binding: takes the
// beacon layout ("m:2-3=0215,i:4-19,...") and refuses a malformed one as the library does.
using System.Text.RegularExpressions;

namespace AltBeaconOrg.BoundBeacon
{
	public class BeaconParser : Java.Lang.Object
	{
		static readonly Regex Term = new Regex(@"^(?:[mipdx]:\d+-\d+(?:=[0-9a-fA-F]+)?[lv]?|s:\d+-\d+=[0-9a-fA-F]+)$");

		public BeaconParser SetBeaconLayout(string beaconLayout)
		{
			foreach (string term in beaconLayout.Split(','))
			{
				if (!Term.IsMatch(term))
					throw new BeaconLayoutException("Cannot parse beacon layout term: " + term);
			}
			return this;
		}

		public class BeaconLayoutException : System.Exception
		{
			public BeaconLayoutException(string message) : base(message) { }
		}
	}
}
