using Cyvinix.Core1.Common.Assets;
using Lime;

namespace Cyvinix.Core1.Common.Yuzu
{
	public static partial class PersistenceLibrary
	{
		/// <summary>
		/// A descriptor that loads the file at path through this persistence; a given object is
		/// handed out as the factory's result.
		/// </summary>
		public static AssetsManager.LoadingDescriptor BuildLoadingDescriptor<T>(Persistence persistence, string path, AssetsManager.CachePolicy cachePolicy, bool reportBrokenAsset, T obj = null)
			where T : class
		{
			return new AssetsManager.LoadingDescriptor(
				path,
				cachePolicy,
				AssetsManager.PreloadAssetsType.None,
				obj == null ? null : () => obj,
				descriptor => persistence.AssetDeserializer<T>(descriptor),
				reportBrokenAsset: reportBrokenAsset);
		}
	}
}
