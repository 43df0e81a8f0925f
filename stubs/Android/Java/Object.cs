// Stand-in for Java.Lang.Object of Mono.Android: the base of every Java-bound type.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		public Object() { }

		public Object(IntPtr handle, JniHandleOwnership transfer) { }
	}
}
