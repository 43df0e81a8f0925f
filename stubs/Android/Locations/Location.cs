// Stand-in for Android.Locations.Location of Mono.Android: a point and its distance to another,
// on the WGS84 ellipsoid as Android computes it (Vincenty's inverse formula).
using System;

namespace Android.Locations
{
	public class Location : Java.Lang.Object
	{
		/// <summary>
		/// The provider is dropped in this stub; Android's Location keeps it as its Provider.
		/// </summary>
		public Location(string provider) { }

		public double Latitude { get; set; }
		public double Longitude { get; set; }

		/// <summary>Metres to dest.</summary>
		public float DistanceTo(Location dest)
		{
			const double a = 6378137.0, b = 6356752.3142, f = (a - b) / a;
			double L = ToRad(dest.Longitude - Longitude);
			double U1 = Math.Atan((1 - f) * Math.Tan(ToRad(Latitude)));
			double U2 = Math.Atan((1 - f) * Math.Tan(ToRad(dest.Latitude)));
			double sinU1 = Math.Sin(U1), cosU1 = Math.Cos(U1), sinU2 = Math.Sin(U2), cosU2 = Math.Cos(U2);
			double lambda = L, sigma = 0, sinSigma = 0, cosSigma = 0, cos2SM = 0, cosSqAlpha = 0;
			for (int i = 0; i < 20; i++)
			{
				double sinLambda = Math.Sin(lambda), cosLambda = Math.Cos(lambda);
				sinSigma = Math.Sqrt(Math.Pow(cosU2 * sinLambda, 2) + Math.Pow(cosU1 * sinU2 - sinU1 * cosU2 * cosLambda, 2));
				if (sinSigma == 0)
					return 0;
				cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
				sigma = Math.Atan2(sinSigma, cosSigma);
				double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
				cosSqAlpha = 1 - sinAlpha * sinAlpha;
				cos2SM = cosSqAlpha == 0 ? 0 : cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha;
				double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
				double previous = lambda;
				lambda = L + (1 - C) * f * sinAlpha * (sigma + C * sinSigma * (cos2SM + C * cosSigma * (-1 + 2 * cos2SM * cos2SM)));
				if (Math.Abs(lambda - previous) < 1e-12)
					break;
			}
			double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
			double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
			double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
			double deltaSigma = B * sinSigma * (cos2SM + B / 4 * (cosSigma * (-1 + 2 * cos2SM * cos2SM) - B / 6 * cos2SM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SM * cos2SM)));
			return (float)(b * A * (sigma - deltaSigma));
		}

		static double ToRad(double degrees) => degrees * Math.PI / 180;
	}
}
