/*
 * Contract for a beacon service that is set up by Init and raises ClosestBeaconChanged with the
 * nearest beacon.
 */
using IxvoNix.Core.EventArg;
using IxvoNix.Core.Models;
using System;

namespace IxvoNix.Core.Interfaces
{
    public interface IAltBeaconService
    {
        void Init();

        event EventHandler<ClosestBeaconChangedEventArgs> ClosestBeaconChanged;
    }
}
