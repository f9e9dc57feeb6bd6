/*
 * Checks the Android native environment: built-in settings read as a JSON resource from a loaded
 * resource assembly, and occupying a file, which grows it to a requested size, keeps a file that
 * is already longer, keeps existing content, and sets the stream's start position.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using Cyvinix.Core1.Common.Native;
using Lime;
using Xunit;

public class Core1AndroidTests
{
	/// <summary>
	/// Each call builds a new environment; only the settings file name differs between calls.
	/// </summary>
	private static INativeEnvironment Create(string settingsFileName) =>
		new Cyvinix.Core1.Android.NativeEnvironment(new ActivityDelegate(null), 2131427455, 2131230825, 2131230838, 2131231250, settingsFileName);

	[Fact]
	public void BuiltInSettingsAreReadFromTheResourceAssembly()
	{
		// The engine loads its resource assembly; only then are its resources searched.
		Assembly.Load("Assets.Android");

		using (var stream = Create("BuildInSettings.json").GetBuiltInSettingsFileStream()) {
			var settings = JsonDocument.Parse(stream).RootElement;
			Assert.NotEmpty(settings.GetProperty("BundleServerUrls").EnumerateArray());
		}
		// A settings file that is not among the resources gives null rather than throwing.
		Assert.Null(Create("Missing.json").GetBuiltInSettingsFileStream());
	}

	[Fact]
	public void OccupiedFileIsExtendedToSizeAndKeptWhenLonger()
	{
		var storage = Create("BuildInSettings.json").CreateStorageManagerNativeEnvironment();
		var path = Path.Combine(Path.GetTempPath(), $"core1android-{Guid.NewGuid():N}");
		try {
			// The file is created at 1572864 bytes, that is 1.5 MiB, and the stream opens at
			// position 10.
			Assert.True(storage.TryOccupyFileSync(path, 1572864, 10, out var stream));
			using (stream) {
				Assert.Equal(1572864, stream.Length);
				Assert.Equal(10, stream.Position);
			}
			// An initial position past the size leaves the stream at the start of the longer file.
			Assert.True(storage.TryOccupyFileSync(path, 100, 200, out stream));
			using (stream) {
				Assert.Equal(1572864, stream.Length);
				Assert.Equal(0, stream.Position);
			}
		} finally {
			File.Delete(path);
		}
	}

	[Fact]
	public void OccupyingAShorterFileKeepsItsContent()
	{
		var storage = Create("BuildInSettings.json").CreateStorageManagerNativeEnvironment();
		var path = Path.Combine(Path.GetTempPath(), $"core1android-{Guid.NewGuid():N}");
		try {
			File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
			Assert.True(storage.TryOccupyFileSync(path, 10, 3, out var stream));
			stream.Dispose();
			// The three existing bytes stay in place and the file is padded with zeros up to 10
			// bytes.
			Assert.Equal(new byte[] { 1, 2, 3, 0, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(path));
		} finally {
			File.Delete(path);
		}
	}
}
