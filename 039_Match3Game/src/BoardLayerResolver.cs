/*
 * Gives each BoardLayer an integer draw order. A value from the board-layers settings asset
 * overrides the enum's own number. The asset is read once, when the class is first used.
 */
using Cyvinix.Core1.Common.Yuzu;
using System.Collections.Generic;

namespace Match3.Game
{
	public static class BoardLayerResolver
	{
		private static readonly Dictionary<BoardLayer, int> overrides = PersistenceLibrary.ReadAsset<Dictionary<BoardLayer, int>>(
			PersistenceLibrary.ForSettings,
			Match3GlobalEnvironment.Instance.PathsConfig.BoardLayers);

		public static int Resolve(BoardLayer layer) => overrides.TryGetValue(layer, out int result) ? result : (int)layer;
	}
}
