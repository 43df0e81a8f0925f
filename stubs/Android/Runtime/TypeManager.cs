// Stand-in for Android.Runtime.TypeManager of Mono.Android: the registry that maps a Java class name
// ("org/altbeacon/beacon/Beacon") to its managed wrapper through the converters that each binding
// assembly's Java.Interop.__TypeRegistrations.RegisterPackages hands in, one per Java package.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
	public static class TypeManager
	{
		static readonly Dictionary<string, List<Converter<string, Type>>> packageLookup = new Dictionary<string, List<Converter<string, Type>>>();

		public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
		{
			if (packages.Length != lookups.Length)
				throw new ArgumentException("packages and lookups must have the same number of elements");

			lock (packageLookup)
			{
				for (int i = 0; i < packages.Length; i++)
				{
					if (!packageLookup.TryGetValue(packages[i], out var list))
						packageLookup.Add(packages[i], list = new List<Converter<string, Type>>());
					list.Add(lookups[i]);
				}
			}
		}

		/// <summary>
		/// Finds the entry "javaType:Managed.Name" and returns the managed name in the form
		/// Type.GetType loads: a nested type's "Outer/Inner" becomes "Outer+Inner". Null when absent.
		/// </summary>
		public static string LookupTypeMapping(string[] mappings, string javaType)
		{
			string prefix = javaType + ":";
			foreach (string mapping in mappings)
			{
				if (mapping.StartsWith(prefix, StringComparison.Ordinal))
					return mapping.Substring(prefix.Length).Replace('/', '+');
			}
			return null;
		}

		/// <summary>
		/// The host's lookup: the converters registered for the class's package (the name up to its
		/// last '/') answer for it. Null when no package or no converter knows the class.
		/// </summary>
		public static Type GetJavaToManagedType(string javaClassName)
		{
			int slash = javaClassName.LastIndexOf('/');
			string package = slash < 0 ? "" : javaClassName.Substring(0, slash);
			List<Converter<string, Type>> lookups;
			lock (packageLookup)
			{
				if (!packageLookup.TryGetValue(package, out lookups))
					return null;
				lookups = new List<Converter<string, Type>>(lookups);
			}
			foreach (var lookup in lookups)
			{
				Type type = lookup(javaClassName);
				if (type != null)
					return type;
			}
			return null;
		}
	}
}
