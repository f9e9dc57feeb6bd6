/*
 * Immutable result of an asset lookup, pairing the cache state with the value and its version.
 */
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Assets
{
	public struct AssetHolder<T> where T : class
	{
		/// <summary>
		/// Sentinel with Undefined state, null value and version -1.
		/// </summary>
		public static readonly AssetHolder<T> Undefined = new AssetHolder<T>(BackgroundCachingHelper.DataState.Undefined, null, -1);
		public readonly BackgroundCachingHelper.DataState State;
		public readonly T Value;
		public readonly int Version;

		public AssetHolder(BackgroundCachingHelper.DataState state, T value, int version)
		{
			State = state;
			Value = value;
			Version = version;
		}

		public bool IsUndefined()
		{
			return State == BackgroundCachingHelper.DataState.Undefined;
		}
	}
}
