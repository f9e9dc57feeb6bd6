using System;
using System.IO;
using Cyvinix.Core1.Common.Native;
using Lime;
using Xunit;

public class StorageOccupationTests
{
	[Fact]
	public void OccupyingAShorterFileKeepsItsContent()
	{
		var storage = ((INativeEnvironment)new Cyvinix.Core1.Android.NativeEnvironment(new ActivityDelegate(null), 2131427455, 2131230825, 2131230838, 2131231250, "BuildInSettings.json"))
			.CreateStorageManagerNativeEnvironment();
		var path = Path.Combine(Path.GetTempPath(), $"core1android-{Guid.NewGuid():N}");
		try {
			File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
			Assert.True(storage.TryOccupyFileSync(path, 10, 3, out var stream));
			stream.Dispose();
			Assert.Equal(new byte[] { 1, 2, 3, 0, 0, 0, 0, 0, 0, 0 }, File.ReadAllBytes(path));
		} finally {
			File.Delete(path);
		}
	}
}
