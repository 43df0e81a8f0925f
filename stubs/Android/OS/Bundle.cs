// Stand-in for Android.OS.Bundle of Mono.Android: a map of named values.
using System.Collections.Generic;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> _map = new Dictionary<string, object>();

		public Bundle() { }
		public Bundle(Bundle b) { PutAll(b); }

		internal bool IsEmpty => _map.Count == 0;
		internal void Put(string key, object value) => _map[key] = value;
		public void PutAll(Bundle b) { foreach (var kv in b._map) _map[kv.Key] = kv.Value; }

		public ICollection<string> KeySet() => _map.Keys;
		public object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
		public string GetString(string key) => Get(key) as string;
		public void PutString(string key, string value) => _map[key] = value;
		public int GetInt(string key) => GetInt(key, 0);
		public int GetInt(string key, int defaultValue) => Get(key) is int i ? i : defaultValue;
		public bool GetBoolean(string key, bool defaultValue) => Get(key) is bool b ? b : defaultValue;
		public void Remove(string key) => _map.Remove(key);
		public void Clear() => _map.Clear();
	}
}

namespace Android.OS
{
	public class IBinder : Java.Lang.Object { }
}
