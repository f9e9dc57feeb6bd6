using System;
using System.IO;
using Match3.Game;

namespace Match3.Meta
{
	/// <summary>
	/// File helpers for the config manager: each data directory type is a folder of the user's local
	/// application data, created on first use.
	/// </summary>
	internal static class Toolbox
	{
		public static string GetDataDirectory(DataDirectoryType type)
		{
			var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Match3", type.ToString());
			Directory.CreateDirectory(path);
			return path;
		}

		public static bool AreByteArraysEqual(byte[] a, byte[] b)
		{
			return a.AsSpan().SequenceEqual(b);
		}
	}
}
