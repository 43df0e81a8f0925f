// Stand-in for Plugin.CurrentActivity (the Xamarin plugin): holds the activity the app last set.
using Android.App;

namespace Plugin.CurrentActivity
{
	public static class CrossCurrentActivity
	{
		public static CurrentActivityImplementation Current { get; } = new CurrentActivityImplementation();
	}

	public class CurrentActivityImplementation
	{
		public Activity Activity { get; set; }
	}
}
