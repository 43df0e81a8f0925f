/*
 * Holds one cached table per AltBeacon Java package and registers each package with TypeManager,
 * together with its resolver from the other part of this partial class. The fields start as null
 * and are filled by their resolver on its first call, so RegisterPackages itself builds no tables.
 */
using Android.Runtime;

namespace Java.Interop {
	internal partial class __TypeRegistrations {
		/// <summary>
		/// Null until lookup_org_altbeacon_beacon_package first runs; each field below likewise
		/// belongs to exactly one resolver.
		/// </summary>
		static string[] package_org_altbeacon_beacon_mappings;
		static string[] package_org_altbeacon_beacon_client_mappings;
		static string[] package_org_altbeacon_beacon_distance_mappings;
		static string[] package_org_altbeacon_beacon_logging_mappings;
		static string[] package_org_altbeacon_beacon_powersave_mappings;
		static string[] package_org_altbeacon_beacon_service_mappings;
		static string[] package_org_altbeacon_beacon_service_scanner_mappings;
		static string[] package_org_altbeacon_beacon_simulator_mappings;
		static string[] package_org_altbeacon_beacon_startup_mappings;
		static string[] package_org_altbeacon_beacon_utils_mappings;
		static string[] package_org_altbeacon_bluetooth_mappings;

		/// <summary>
		/// Registers 11 package names together with 11 converters.
		/// </summary>
		public static void RegisterPackages ()
		{
			// The two arrays are kept in the same order, with each package at the index of its
			// resolver: index 0 is org/altbeacon/beacon with lookup_org_altbeacon_beacon_package,
			// and the last is org/altbeacon/bluetooth with its resolver. Adding or reordering a
			// package must change both arrays in the same way.
			TypeManager.RegisterPackages (
					new string[]{"org/altbeacon/beacon","org/altbeacon/beacon/client","org/altbeacon/beacon/distance","org/altbeacon/beacon/logging","org/altbeacon/beacon/powersave","org/altbeacon/beacon/service","org/altbeacon/beacon/service/scanner","org/altbeacon/beacon/simulator","org/altbeacon/beacon/startup","org/altbeacon/beacon/utils","org/altbeacon/bluetooth"},
					new global::System.Converter<string, global::System.Type>[]{new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_client_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_distance_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_logging_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_powersave_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_service_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_service_scanner_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_simulator_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_startup_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_beacon_utils_package),new global::System.Converter<string, global::System.Type>(lookup_org_altbeacon_bluetooth_package)}
			);
		}
	}
}
