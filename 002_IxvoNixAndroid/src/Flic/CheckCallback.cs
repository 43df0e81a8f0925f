/*
 * Runs once the Flic manager is ready. It sets WasInitialized when the manager already knows at
 * least one button, then always raises TriggerAfterOnInit so that listeners can read the flag.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using IO.Flic.Lib;
using Java.Lang;
using Plugin.CurrentActivity;

namespace IxvoNix.Android.Flic
{
    public class CheckCallback : Java.Lang.Object, IFlicManagerInitializedCallback
    {
        private Activity loginActivity;
        /// <summary>
        /// Only ever set to true, so once set it stays true for this instance.
        /// </summary>
        public bool WasInitialized = false;
        public event System.EventHandler TriggerAfterOnInit;

        public CheckCallback(Activity activity)
        {
            loginActivity = activity;
        }

        public void OnInitialized(FlicManager p0)
        {
            var buttons = p0.KnownButtons;
            if (buttons.Count > 0)
            {
                WasInitialized = true;
            }

            TriggerAfterOnInit?.Invoke(this, new System.EventArgs());
        }
    }
}
