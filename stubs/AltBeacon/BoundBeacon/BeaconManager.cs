// Stand-in for AltBeaconOrg.BoundBeacon.BeaconManager of the AltBeacon library binding: binds the
// consumers, and while ranging or monitoring runs it reports the beacons that the phone has in range
// (set by the host through SetBeaconsInRange) to the range and monitor notifiers, one scan at a time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;

namespace AltBeaconOrg.BoundBeacon
{
	public class BeaconManager : Java.Lang.Object
	{
		static BeaconManager instance;
		static List<Beacon> beaconsInRange = new List<Beacon>();

		readonly Context application;

		readonly List<IBeaconConsumer> consumers = new List<IBeaconConsumer>();
		readonly List<IRangeNotifier> rangeNotifiers = new List<IRangeNotifier>();
		readonly List<IMonitorNotifier> monitorNotifiers = new List<IMonitorNotifier>();
		readonly Dictionary<string, Region> rangedRegions = new Dictionary<string, Region>();
		// Monitored regions by unique id, with whether a beacon of the region was in range at the
		// last scan.
		readonly Dictionary<string, (Region Region, bool Inside)> monitoredRegions = new Dictionary<string, (Region, bool)>();

		BeaconManager(Context application)
		{
			this.application = application;
		}

		/// <summary>One manager for each run of the app (a new application object is a new process).</summary>
		public static BeaconManager GetInstanceForApplication(Context context)
		{
			if (instance == null || instance.application != context.ApplicationContext)
				instance = new BeaconManager(context.ApplicationContext);
			return instance;
		}

		public IList<BeaconParser> BeaconParsers { get; } = new List<BeaconParser>();

		/// <summary>
		/// Host hook, on the app's main thread: the beacons the phone now has in range (none for an
		/// empty collection). A scan reports them at once.
		/// </summary>
		public static void SetBeaconsInRange(ICollection<Beacon> beacons)
		{
			beaconsInRange = beacons.ToList();
			instance?.Scan();
		}

		/// <summary>
		/// The service connects after Bind returns, as the library's service binding does; a
		/// consumer bound twice is connected once.
		/// </summary>
		public void Bind(IBeaconConsumer consumer)
		{
			if (consumers.Contains(consumer))
				return;
			consumers.Add(consumer);
			Post(consumer.OnBeaconServiceConnect);
		}

		public void AddRangeNotifier(IRangeNotifier notifier)
		{
			if (!rangeNotifiers.Contains(notifier))
				rangeNotifiers.Add(notifier);
		}

		public void AddMonitorNotifier(IMonitorNotifier notifier)
		{
			if (!monitorNotifiers.Contains(notifier))
				monitorNotifiers.Add(notifier);
		}

		public void StartRangingBeaconsInRegion(Region region)
		{
			rangedRegions[region.UniqueId] = region;
			Post(Scan);
		}

		public void StopRangingBeaconsInRegion(Region region)
		{
			rangedRegions.Remove(region.UniqueId);
		}

		public void StartMonitoringBeaconsInRegion(Region region)
		{
			monitoredRegions[region.UniqueId] = (region, false);
			Post(Scan);
		}

		public void StopMonitoringBeaconsInRegion(Region region)
		{
			monitoredRegions.Remove(region.UniqueId);
		}

		// The scans are the host's (one for each change of the beacons in range), so the scan
		// periods and the background mode change nothing here.
		public void SetBackgroundMode(bool p0) { }
		public void SetForegroundBetweenScanPeriod(long p0) { }
		public void SetBackgroundBetweenScanPeriod(long p0) { }
		public void SetBackgroundScanPeriod(long p0) { }

		/// <summary>
		/// One scan cycle: each ranged region gets the beacons in range that it matches (an empty
		/// collection when none); each monitored region whose state changed is entered or left.
		/// </summary>
		void Scan()
		{
			foreach (Region region in rangedRegions.Values.ToList())
			{
				List<Beacon> beacons = beaconsInRange.Where(region.MatchesBeacon).ToList();
				foreach (IRangeNotifier notifier in rangeNotifiers.ToList())
					notifier.DidRangeBeaconsInRegion(beacons, region);
			}

			foreach (var monitored in monitoredRegions.Values.ToList())
			{
				bool inside = beaconsInRange.Any(monitored.Region.MatchesBeacon);
				if (inside == monitored.Inside)
					continue;
				monitoredRegions[monitored.Region.UniqueId] = (monitored.Region, inside);
				foreach (IMonitorNotifier notifier in monitorNotifiers.ToList())
				{
					if (inside)
						notifier.DidEnterRegion(monitored.Region);
					else
						notifier.DidExitRegion(monitored.Region);
					// The library's states: 1 inside, 0 outside.
					notifier.DidDetermineStateForRegion(inside ? 1 : 0, monitored.Region);
				}
			}
		}

		/// <summary>Runs the library's callback later on the app's main thread, when there is one.</summary>
		static void Post(Action action)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			if (context != null)
				context.Post(_ => action(), null);
			else
				action();
		}
	}
}
