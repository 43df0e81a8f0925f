// Stand-in for Android.Util.Log of Mono.Android: logcat lines go to standard error.
namespace Android.Util
{
	public static class Log
	{
		public static int Error(string tag, string msg) { System.Console.Error.WriteLine("E/" + tag + ": " + msg); return 0; }
		public static int Info(string tag, string msg) { System.Console.Error.WriteLine("I/" + tag + ": " + msg); return 0; }
	}
}
