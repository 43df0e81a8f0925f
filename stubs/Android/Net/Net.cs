// Stand-in for Android.Net (Uri, ConnectivityManager, NetworkInfo) of Mono.Android; the network is
// switched on and off by the device.

namespace Android.Net
{
	public class Uri : Java.Lang.Object
	{
		readonly string _uri;

		Uri(string uri) { _uri = uri; }

		public static Uri Parse(string uriString) => new Uri(uriString);

		public string SchemeSpecificPart => _uri.Substring(_uri.IndexOf(':') + 1);

		public override string ToString() => _uri;
	}

	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		public NetworkInfo ActiveNetworkInfo => Host.NetworkOn ? new NetworkInfo() : null;
	}

	public class NetworkInfo : Java.Lang.Object
	{
		public bool IsConnected => true;
	}
}
