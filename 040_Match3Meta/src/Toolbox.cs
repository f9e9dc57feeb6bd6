using System;
using System.IO;
using Match3.Game;

namespace Match3.Meta
{
	/// <summary>
	/// File helpers for the config manager: each data directory type is a folder of the user's local
	/// application data, Temporary one of the system's temporary folder, created on first use.
	/// </summary>
	internal static class Toolbox
	{
		public static string GetDataDirectory(DataDirectoryType type)
		{
			var root = type == DataDirectoryType.Temporary ? Path.GetTempPath() : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			var path = Path.Combine(root, "Match3", type.ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		public static bool AreByteArraysEqual(byte[] a, byte[] b)
		{
			return a.AsSpan().SequenceEqual(b);
		}
	}
}
