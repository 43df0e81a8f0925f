// Stand-in for Java.Lang.Object of Mono.Android: the base of every Java-bound type.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IDisposable, IJavaObject
	{
		public Object() { }

		public Object(IntPtr handle, JniHandleOwnership transfer) { }

		public IntPtr Handle => IntPtr.Zero;

		public virtual string JavaToString() => base.ToString();

		public void Dispose() { Dispose(true); }

		protected virtual void Dispose(bool disposing) { }
	}
}
