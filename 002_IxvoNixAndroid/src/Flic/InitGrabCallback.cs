/*
 * Once the Flic manager is ready, starts the button grab flow from the stored activity;
 * CompleteGrabCallback takes the request code, result code and intent that come back from it.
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
    public class InitGrabCallback : Java.Lang.Object, IFlicManagerInitializedCallback
    {
        private Activity loginActivity;

        public InitGrabCallback(Activity activity)
        {
            loginActivity = activity;
        }

        public void OnInitialized(FlicManager p0)
        {
            p0.InitiateGrabButton(loginActivity);
        }
    }
}
