/*
 * Wraps one AltBeacon BeaconManager to find the nearest beacon. The manager is built lazily, with
 * a parser for the beacon layout and a region that matches every beacon. Ranging results flow from
 * RangeNotifier into RangingBeaconsInRegion, which picks the shortest distance. That beacon is
 * published both as the ClosestBeaconChanged event and as the result of a one-shot
 * TaskCompletionSource. GetClosestBeacon starts scanning, awaits that result and stops scanning
 * again. Methods that use _beaconManager or _tagRegion directly need the BeaconManager getter or
 * Init to have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AltBeaconOrg.BoundBeacon;
using IxvoNix.Core.EventArg;
using IxvoNix.Core.Interfaces;
using IxvoNix.Core.Models;
using IxvoNix.Android.Beacon;
using Android.Util;
using System.Threading.Tasks;
using IBeaconConsumer = AltBeaconOrg.BoundBeacon.IBeaconConsumer;
using Android.App;

namespace IxvoNix.Android.Beacon
{
    public class AltBeaconService : IAltBeaconService
    {
        public event EventHandler<ClosestBeaconChangedEventArgs> ClosestBeaconChanged;

        /// <summary>
        /// Completed by the first published beacon and never replaced, so its task stays finished
        /// for the life of this instance.
        /// </summary>
        private TaskCompletionSource<SharedBeacon> _closestBeacon = new TaskCompletionSource<SharedBeacon>();
        private readonly MonitorNotifier _monitorNotifier;
        private readonly RangeNotifier _rangeNotifier;
        private BeaconManager _beaconManager;
        private Region _tagRegion;

        public AltBeaconService()
        {
            _monitorNotifier = new MonitorNotifier();
            _rangeNotifier = new RangeNotifier();
        }

        /// <summary>
        /// Creates the manager on first read. The Start methods read this property first, which
        /// also sets _tagRegion before their direct field uses that follow.
        /// </summary>
        public BeaconManager BeaconManager
        {
            get
            {
                if (_beaconManager == null)
                    _beaconManager = InitializeManager();

                return _beaconManager;
            }
        }

        public void Init()
        {
            _beaconManager = InitializeManager();
        }

        public void StopMonitoring()
        {
            _beaconManager.StopMonitoringBeaconsInRegion(_tagRegion);
        }

        public void StopRanging()
        {
            BeaconManager.StopRangingBeaconsInRegion(_tagRegion);
        }

        public void StartMonitoring()
        {
            // Foreground scans pause 1000 ms between cycles.
            BeaconManager.SetForegroundBetweenScanPeriod(1000);
            BeaconManager.AddMonitorNotifier(_monitorNotifier);
            _beaconManager.StartMonitoringBeaconsInRegion(_tagRegion);
        }

        public void StartRanging()
        {
            BeaconManager.SetForegroundBetweenScanPeriod(1000);
            BeaconManager.AddRangeNotifier(_rangeNotifier);
            _beaconManager.StartRangingBeaconsInRegion(_tagRegion);
        }

        private BeaconManager InitializeManager()
        {
            BeaconManager manager = BeaconManager.GetInstanceForApplication(global::Android.App.Application.Context);
            var p = new BeaconParser();
            // In AltBeacon's layout syntax: bytes 2–3 must hold 0215; bytes 4–19, 20–21 and 22–23
            // become Id1, Id2 and Id3; byte 24 is the calibrated power the library uses to
            // estimate distance.
            p.SetBeaconLayout("m:2-3=0215,i:4-19,i:20-21,i:22-23,p:24-24");
            manager.BeaconParsers.Add(p);

            _rangeNotifier.DidRangeBeaconsInRegionComplete += RangingBeaconsInRegion;
            // A region with all three identifiers null matches every beacon the parser accepts.
            _tagRegion = new Region("beaconId", null, null, null);

            manager.SetBackgroundMode(false);
            manager.Bind(global::Android.App.Application.Context as IBeaconConsumer);

            return manager;
        }

        /// <summary>
        /// Sorts by estimated distance, nearest first, and forwards the nearest; an empty scan
        /// publishes nothing. Example: beacons at 2.4 m and 0.7 m give the 0.7 m one.
        /// </summary>
        private void RangingBeaconsInRegion(object sender, RangeEventArgs e)
        {
            List<AltBeaconOrg.BoundBeacon.Beacon> beacons = new List<AltBeaconOrg.BoundBeacon.Beacon>();
            if (e.Beacons.Count > 0)
            {
                beacons = e.Beacons.OrderBy(b => b.Distance).ToList();
                OnCLosestBeaconChanged(beacons.FirstOrDefault());
            }
        }

        private void OnCLosestBeaconChanged(AltBeaconOrg.BoundBeacon.Beacon beacon)
        {
            try
            {
                var closestBeacon = new SharedBeacon
                {
                    Id1 = beacon.Id1.ToString(),
                    Id2 = beacon.Id2.ToString(),
                    Id3 = beacon.Id3.ToString(),
                    Distance = beacon.Distance,
                };

                // The event fires on every ranging result. SetResult succeeds only the first time,
                // and later calls throw InvalidOperationException; the catch logs that exception
                // after the event has already been raised.
                ClosestBeaconChanged?.Invoke(this, new ClosestBeaconChangedEventArgs(closestBeacon));
                _closestBeacon.SetResult(closestBeacon);
            }
            catch (Exception ex)
            {
                Log.Error(nameof(ActiveAlarmDetailsActivity), ex.Message);
            }
        }

        /// <summary>
        /// Awaits the first beacon this instance ever publishes, ranging until it arrives. After
        /// that, later calls return the same beacon at once.
        /// </summary>
        public async Task<SharedBeacon> GetClosestBeacon()
        {
            StartMonitoring();
            StartRanging();
            var task = _closestBeacon.Task;
            // Scanning starts before this await even when the task has already completed, and it
            // stops again right after.
            var repsonse = await task;

            StopRanging();
            StopMonitoring();

            return repsonse;
        }

        public void SetBackgroundMode()
        {
            // Background scans then run every 30000 ms; the manager must already exist.
            _beaconManager.SetBackgroundMode(true);
            _beaconManager.SetBackgroundScanPeriod(30000);
        }
    }
}
