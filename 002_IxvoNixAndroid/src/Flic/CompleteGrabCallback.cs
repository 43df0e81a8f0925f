/*
 * Keeps the request code, result code and intent of an activity result until the Flic manager is
 * ready, then hands them to CompleteGrabButton to finish a button grab.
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
    public class CompleteGrabCallback : Java.Lang.Object, IFlicManagerInitializedCallback
    {
        private int _requestCode;
        private int _resultCode;
        private Intent _data;

        private Activity loginActivity;

        public CompleteGrabCallback(Activity activity,int requestCode, int resultCode, Intent data)
        {
            loginActivity = activity;
            _requestCode = requestCode;
            _resultCode = resultCode;
            _data = data;
        }

        public void OnInitialized(FlicManager p0)
        {
            FlicButton button = p0.CompleteGrabButton(_requestCode, _resultCode, _data);
            // A null button means the result yielded no grabbed button, and nothing is registered;
            // otherwise the button is registered for broadcasts with the value 17.
            if (button != null)
            {
                button.RegisterListenForBroadcast(17);
            }
        }
    }
}
