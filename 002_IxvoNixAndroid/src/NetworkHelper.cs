using System;
using Android.App;
using Android.Content;
using Android.Net;

namespace IxvoNix.Android
{
    /// <summary>
    /// Tells whether the phone is online. An instance follows the connectivity broadcasts and
    /// reports each change through UpdateNetworkState.
    /// </summary>
    public class NetworkHelper : BroadcastReceiver
    {
        public event Action<bool> UpdateNetworkState;

        public NetworkHelper()
        {
            Application.Context.RegisterReceiver(this, new IntentFilter(ConnectivityManager.ConnectivityAction));
        }

        public static bool HasInternet()
        {
            var connectivityManager = (ConnectivityManager)Application.Context.GetSystemService(Context.ConnectivityService);
            return connectivityManager.ActiveNetworkInfo?.IsConnected ?? false;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            UpdateNetworkState?.Invoke(HasInternet());
        }
    }
}
