// Part of the phone stand-in (no library counterpart): finds the app's own subclass of a library
// class (its FirebaseMessagingService, FlicBroadcastReceiver, ...) as the system finds the
// components the app's manifest declares.
using System;
using System.Linq;

namespace Android.Libraries
{
	internal static class AppComponents
	{
		internal static Type Find(Type baseType) => Host.App.GetTypes().FirstOrDefault(t => baseType.IsAssignableFrom(t) && !t.IsAbstract);
	}
}
