/*
 * Resolves Java class names from the AltBeacon Android library to managed types, with one resolver
 * per Java package. Each resolver builds its package's table of "Java name:managed name" strings
 * on first use. It keeps that table in a static field declared in the other part of this partial
 * class, then passes the table and the requested name to Lookup. Lookup asks TypeManager for the
 * managed name and, if one comes back, loads it through Type.GetType. A name with no entry, or a
 * managed type that cannot be found, comes back as null rather than an exception.
 */
using System;
using Android.Runtime;

namespace Java.Interop {
	internal partial class __TypeRegistrations {
		/// <summary>
		/// Shared by every package resolver below: mappings is that package's table and javaType is
		/// the slash-separated Java name being resolved.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			// TypeManager resolves the Java name against the given table; a null result means the
			// name has no entry in this package, which the check below handles.
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// Type.GetType with only a name returns null rather than throwing when the type is not
			// found, so both a missing mapping and a missing managed type reach the caller as
			// null.
			return t == null ? null : Type.GetType (t);
		}
		
		/// <summary>
		/// Resolves only classes that sit directly in org/altbeacon/beacon. Subpackages such as
		/// client or service have their own tables below, so a name like
		/// org/altbeacon/beacon/service/Stats is not found here.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_package (string klass)
		{
			// The table is built only on the first call and kept in the static field, so later
			// calls reuse the same array instead of allocating a new one.
			if (package_org_altbeacon_beacon_mappings == null) {
				// Each entry puts a Java name and a managed name on either side of a colon. Nested
				// Java classes use $ on the left and / on the right, as in Beacon$Builder paired
				// with Beacon/Builder. For example, org/altbeacon/beacon/Region pairs with
				// AltBeaconOrg.BoundBeacon.Region.
				package_org_altbeacon_beacon_mappings = new string [] {
					"org/altbeacon/beacon/AltBeacon:AltBeaconOrg.BoundBeacon.AltBeacon",
					"org/altbeacon/beacon/AltBeacon$Builder:AltBeaconOrg.BoundBeacon.AltBeacon/Builder",
					"org/altbeacon/beacon/AltBeaconParser:AltBeaconOrg.BoundBeacon.AltBeaconParser",
					"org/altbeacon/beacon/Beacon:AltBeaconOrg.BoundBeacon.Beacon",
					"org/altbeacon/beacon/Beacon$Builder:AltBeaconOrg.BoundBeacon.Beacon/Builder",
					"org/altbeacon/beacon/BeaconManager:AltBeaconOrg.BoundBeacon.BeaconManager",
					"org/altbeacon/beacon/BeaconManager$ServiceNotDeclaredException:AltBeaconOrg.BoundBeacon.BeaconManager/ServiceNotDeclaredException",
					"org/altbeacon/beacon/BeaconParser:AltBeaconOrg.BoundBeacon.BeaconParser",
					"org/altbeacon/beacon/BeaconParser$BeaconLayoutException:AltBeaconOrg.BoundBeacon.BeaconParser/BeaconLayoutException",
					"org/altbeacon/beacon/BeaconTransmitter:AltBeaconOrg.BoundBeacon.BeaconTransmitter",
					"org/altbeacon/beacon/BleNotAvailableException:AltBeaconOrg.BoundBeacon.BleNotAvailableException",
					"org/altbeacon/beacon/BuildConfig:AltBeaconOrg.BoundBeacon.BuildConfig",
					"org/altbeacon/beacon/Identifier:AltBeaconOrg.BoundBeacon.Identifier",
					"org/altbeacon/beacon/Region:AltBeaconOrg.BoundBeacon.Region",
				};
			}
			// Passes the cached table on; any name not listed in it comes back from Lookup as
			// null.
			return Lookup (package_org_altbeacon_beacon_mappings, klass);
		}

		/// <summary>
		/// Same build-once pattern for org/altbeacon/beacon/client, whose two entries map into the
		/// Client namespace.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_client_package (string klass)
		{
			if (package_org_altbeacon_beacon_client_mappings == null) {
				package_org_altbeacon_beacon_client_mappings = new string [] {
					"org/altbeacon/beacon/client/DataProviderException:AltBeaconOrg.BoundBeacon.Client.DataProviderException",
					"org/altbeacon/beacon/client/NullBeaconDataFactory:AltBeaconOrg.BoundBeacon.Client.NullBeaconDataFactory",
				};
			}
			return Lookup (package_org_altbeacon_beacon_client_mappings, klass);
		}

		/// <summary>
		/// Resolves the org/altbeacon/beacon/distance classes into the Distance namespace, building
		/// the table once and then delegating to Lookup.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_distance_package (string klass)
		{
			if (package_org_altbeacon_beacon_distance_mappings == null) {
				package_org_altbeacon_beacon_distance_mappings = new string [] {
					"org/altbeacon/beacon/distance/AndroidModel:AltBeaconOrg.BoundBeacon.Distance.AndroidModel",
					"org/altbeacon/beacon/distance/CurveFittedDistanceCalculator:AltBeaconOrg.BoundBeacon.Distance.CurveFittedDistanceCalculator",
					"org/altbeacon/beacon/distance/DistanceConfigFetcher:AltBeaconOrg.BoundBeacon.Distance.DistanceConfigFetcher",
					"org/altbeacon/beacon/distance/ModelSpecificDistanceCalculator:AltBeaconOrg.BoundBeacon.Distance.ModelSpecificDistanceCalculator",
					"org/altbeacon/beacon/distance/ModelSpecificDistanceUpdater:AltBeaconOrg.BoundBeacon.Distance.ModelSpecificDistanceUpdater",
				};
			}
			return Lookup (package_org_altbeacon_beacon_distance_mappings, klass);
		}

		/// <summary>
		/// Logging package resolver; any Java name other than its two entries gives null.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_logging_package (string klass)
		{
			if (package_org_altbeacon_beacon_logging_mappings == null) {
				package_org_altbeacon_beacon_logging_mappings = new string [] {
					"org/altbeacon/beacon/logging/Loggers:AltBeaconOrg.BoundBeacon.Logging.Loggers",
					"org/altbeacon/beacon/logging/LogManager:AltBeaconOrg.BoundBeacon.Logging.LogManager",
				};
			}
			return Lookup (package_org_altbeacon_beacon_logging_mappings, klass);
		}

		/// <summary>
		/// Its table holds a single entry, so only
		/// org/altbeacon/beacon/powersave/BackgroundPowerSaver resolves here.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_powersave_package (string klass)
		{
			if (package_org_altbeacon_beacon_powersave_mappings == null) {
				package_org_altbeacon_beacon_powersave_mappings = new string [] {
					"org/altbeacon/beacon/powersave/BackgroundPowerSaver:AltBeaconOrg.BoundBeacon.Powersave.BackgroundPowerSaver",
				};
			}
			return Lookup (package_org_altbeacon_beacon_powersave_mappings, klass);
		}

		/// <summary>
		/// Resolver for org/altbeacon/beacon/service, the largest table here, which also lists the
		/// nested classes of BeaconService and Stats.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_service_package (string klass)
		{
			if (package_org_altbeacon_beacon_service_mappings == null) {
				// Nested classes follow the same $-to-/ convention; for example, Stats$Sample
				// pairs with Stats/Sample.
				package_org_altbeacon_beacon_service_mappings = new string [] {
					"org/altbeacon/beacon/service/ArmaRssiFilter:AltBeaconOrg.BoundBeacon.Service.ArmaRssiFilter",
					"org/altbeacon/beacon/service/BeaconService:AltBeaconOrg.BoundBeacon.Service.BeaconService",
					"org/altbeacon/beacon/service/BeaconService$BeaconBinder:AltBeaconOrg.BoundBeacon.Service.BeaconService/BeaconBinder",
					"org/altbeacon/beacon/service/BeaconService$IncomingHandler:AltBeaconOrg.BoundBeacon.Service.BeaconService/IncomingHandler",
					"org/altbeacon/beacon/service/Callback:AltBeaconOrg.BoundBeacon.Service.Callback",
					"org/altbeacon/beacon/service/DetectionTracker:AltBeaconOrg.BoundBeacon.Service.DetectionTracker",
					"org/altbeacon/beacon/service/ExtraDataBeaconTracker:AltBeaconOrg.BoundBeacon.Service.ExtraDataBeaconTracker",
					"org/altbeacon/beacon/service/MonitoringData:AltBeaconOrg.BoundBeacon.Service.MonitoringData",
					"org/altbeacon/beacon/service/MonitoringStatus:AltBeaconOrg.BoundBeacon.Service.MonitoringStatus",
					"org/altbeacon/beacon/service/RangedBeacon:AltBeaconOrg.BoundBeacon.Service.RangedBeacon",
					"org/altbeacon/beacon/service/RangeState:AltBeaconOrg.BoundBeacon.Service.RangeState",
					"org/altbeacon/beacon/service/RangingData:AltBeaconOrg.BoundBeacon.Service.RangingData",
					"org/altbeacon/beacon/service/RegionMonitoringState:AltBeaconOrg.BoundBeacon.Service.RegionMonitoringState",
					"org/altbeacon/beacon/service/RunningAverageRssiFilter:AltBeaconOrg.BoundBeacon.Service.RunningAverageRssiFilter",
					"org/altbeacon/beacon/service/StartRMData:AltBeaconOrg.BoundBeacon.Service.StartRMData",
					"org/altbeacon/beacon/service/Stats:AltBeaconOrg.BoundBeacon.Service.Stats",
					"org/altbeacon/beacon/service/Stats$Sample:AltBeaconOrg.BoundBeacon.Service.Stats/Sample",
				};
			}
			return Lookup (package_org_altbeacon_beacon_service_mappings, klass);
		}

		/// <summary>
		/// The scanner subpackage has its own table, separate from the service table, because its
		/// Java package path differs.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_service_scanner_package (string klass)
		{
			if (package_org_altbeacon_beacon_service_scanner_mappings == null) {
				package_org_altbeacon_beacon_service_scanner_mappings = new string [] {
					"org/altbeacon/beacon/service/scanner/CycledLeScanner:AltBeaconOrg.BoundBeacon.Service.Scanner.CycledLeScanner",
					"org/altbeacon/beacon/service/scanner/CycledLeScannerForJellyBeanMr2:AltBeaconOrg.BoundBeacon.Service.Scanner.CycledLeScannerForJellyBeanMr2",
					"org/altbeacon/beacon/service/scanner/CycledLeScannerForLollipop:AltBeaconOrg.BoundBeacon.Service.Scanner.CycledLeScannerForLollipop",
					"org/altbeacon/beacon/service/scanner/DistinctPacketDetector:AltBeaconOrg.BoundBeacon.Service.Scanner.DistinctPacketDetector",
					"org/altbeacon/beacon/service/scanner/ScanFilterUtils:AltBeaconOrg.BoundBeacon.Service.Scanner.ScanFilterUtils",
					"org/altbeacon/beacon/service/scanner/ScanFilterUtils$ScanFilterData:AltBeaconOrg.BoundBeacon.Service.Scanner.ScanFilterUtils/ScanFilterData",
				};
			}
			return Lookup (package_org_altbeacon_beacon_service_scanner_mappings, klass);
		}

		/// <summary>
		/// Simulator resolver with a single StaticBeaconSimulator entry.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_simulator_package (string klass)
		{
			if (package_org_altbeacon_beacon_simulator_mappings == null) {
				package_org_altbeacon_beacon_simulator_mappings = new string [] {
					"org/altbeacon/beacon/simulator/StaticBeaconSimulator:AltBeaconOrg.BoundBeacon.Simulator.StaticBeaconSimulator",
				};
			}
			return Lookup (package_org_altbeacon_beacon_simulator_mappings, klass);
		}

		/// <summary>
		/// Startup resolver, using the same null-check caching as the other resolvers.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_startup_package (string klass)
		{
			if (package_org_altbeacon_beacon_startup_mappings == null) {
				package_org_altbeacon_beacon_startup_mappings = new string [] {
					"org/altbeacon/beacon/startup/RegionBootstrap:AltBeaconOrg.BoundBeacon.Startup.RegionBootstrap",
					"org/altbeacon/beacon/startup/StartupBroadcastReceiver:AltBeaconOrg.BoundBeacon.Startup.StartupBroadcastReceiver",
				};
			}
			return Lookup (package_org_altbeacon_beacon_startup_mappings, klass);
		}

		/// <summary>
		/// Utils resolver, mapping two classes into the Utils namespace.
		/// </summary>
		static Type lookup_org_altbeacon_beacon_utils_package (string klass)
		{
			if (package_org_altbeacon_beacon_utils_mappings == null) {
				package_org_altbeacon_beacon_utils_mappings = new string [] {
					"org/altbeacon/beacon/utils/EddystoneTelemetryAccessor:AltBeaconOrg.BoundBeacon.Utils.EddystoneTelemetryAccessor",
					"org/altbeacon/beacon/utils/UrlBeaconUrlCompressor:AltBeaconOrg.BoundBeacon.Utils.UrlBeaconUrlCompressor",
				};
			}
			return Lookup (package_org_altbeacon_beacon_utils_mappings, klass);
		}

		/// <summary>
		/// Resolves org/altbeacon/bluetooth, which sits outside org/altbeacon/beacon, so its
		/// managed names go under AltBeaconOrg.Bluetooth instead of AltBeaconOrg.BoundBeacon.
		/// </summary>
		static Type lookup_org_altbeacon_bluetooth_package (string klass)
		{
			if (package_org_altbeacon_bluetooth_mappings == null) {
				package_org_altbeacon_bluetooth_mappings = new string [] {
					"org/altbeacon/bluetooth/BleAdvertisement:AltBeaconOrg.Bluetooth.BleAdvertisement",
					"org/altbeacon/bluetooth/BluetoothCrashResolver:AltBeaconOrg.Bluetooth.BluetoothCrashResolver",
					"org/altbeacon/bluetooth/Pdu:AltBeaconOrg.Bluetooth.Pdu",
				};
			}
			// As in the other resolvers, any name the table does not list comes back as null.
			return Lookup (package_org_altbeacon_bluetooth_mappings, klass);
		}
	}
}
