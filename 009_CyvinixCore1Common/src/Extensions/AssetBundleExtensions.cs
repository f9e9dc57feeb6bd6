using System;
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class AssetBundleExtensions
	{
		public static IEnumerable<string> EnumerateFilesSafe(this AssetBundle value, string path)
		{
			try {
				return value.EnumerateFiles(path);
			} catch (NotImplementedException) {
				// WORKAROUND for Android: due to the imperfection of the Android asset system, calling
				// AssetBundle.Enumerate can cause a NotImplementedException. These workarounds reroutes the Enumerate call
				// to AssetBundle.EnumerateFiles expecting that there are no directory names in the bundles
				var paths = value.EnumerateFiles();
				// The fallback matches a plain string prefix with no separator check, so path
				// "a/b" also yields "a/bc/x". Filtering is lazy and runs as the caller enumerates.
				return FilterByPrefix(paths, path);
			}
		}

		private static IEnumerable<string> FilterByPrefix(IEnumerable<string> paths, string path)
		{
			foreach (var p in paths) {
				if (p.StartsWith(path)) {
					yield return p;
				}
			}
		}
	}
}
