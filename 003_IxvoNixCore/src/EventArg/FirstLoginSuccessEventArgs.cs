/*
 * Event data for a successful first login, with a flag telling whether setup was already done.
 */
using System;

namespace IxvoNix.Core.EventArg
{
    public class FirstLoginSuccessEventArgs : EventArgs
    {
        public bool SetupAlreadyDone { get; set; }

        public FirstLoginSuccessEventArgs(bool setupAlreadyDone)
        {
            SetupAlreadyDone = setupAlreadyDone;
        }
    }
}
