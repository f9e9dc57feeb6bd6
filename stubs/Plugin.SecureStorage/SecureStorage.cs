// Stand-in for the device's secure storage (Plugin.SecureStorage): keeps its keys in memory for the life of the process.
using System.Collections.Concurrent;

namespace Plugin.SecureStorage
{
	public static partial class CrossSecureStorage
	{
		public static ISecureStorage Current { get; } = new SecureStorage ();
	}

	public partial interface ISecureStorage
	{
		bool HasKey (string key);
		string GetValue (string key, string defaultValue = null);
		bool SetValue (string key, string value);
		bool DeleteKey (string key);
	}

	partial class SecureStorage : ISecureStorage
	{
		readonly ConcurrentDictionary<string, string> values = new ConcurrentDictionary<string, string> ();

		public bool HasKey (string key) => values.ContainsKey (key);

		public string GetValue (string key, string defaultValue = null) => values.TryGetValue (key, out var value) ? value : defaultValue;

		public bool SetValue (string key, string value)
		{
			// Kept only in process memory and lost on exit; the real plugin stores the value
			// encrypted on the device.
			values [key] = value;
			return true;
		}

		public bool DeleteKey (string key) => values.TryRemove (key, out _);
	}
}
