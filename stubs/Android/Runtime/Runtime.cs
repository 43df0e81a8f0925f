// Stand-in for Android.Runtime of Mono.Android: handle ownership, IJavaObject and the GeneratedEnum attribute.
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0 }

	public interface IJavaObject
	{
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute { }
}
