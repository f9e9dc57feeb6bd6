/*
 * Holds a serialized list of tile entries (id, UV, width, aspect) and resolves tiles by id,
 * creating placeholder dummy tiles for unknown ids so a lookup never returns null. Get keeps one
 * instance per file name in a static cache under a lock on the type; a failed read caches an empty
 * description. When a reloaded copy is merged in, existing tiles are updated in place, matching
 * dummies are promoted back to real tiles, and tiles missing from the source become dummies, so
 * objects already handed to callers stay the same. ReloadCache re-reads every cached file and
 * merges it into the cached instance, skipping files that throw IOException.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Cyvinix.Core1.Common.Assets;
using E = Cyvinix.Core1.Common.Yuzu.PersistenceLibrary;
using IOException = System.IO.IOException;

namespace Cyvinix.Core1.Common.Isometric
{
	public class IsometricTileAtlasDescription : IMergeableEntity
	{
		[YuzuMember]
		public List<TileDescription> Tiles
		{
			get { return tiles; }
			[Obsolete("Yuzu Only")]
			set { tiles = value; }
		}

		List<TileDescription> tiles = new List<TileDescription>();

		public void Clear() { Tiles?.Clear(); }

		readonly List<TileDescription> dummyTiles = new List<TileDescription>();
		private static readonly Dictionary<string, IsometricTileAtlasDescription> cache
			= new Dictionary<string, IsometricTileAtlasDescription>();

		/// <summary>
		/// Real tiles are searched first, then earlier dummies. A dummy is created only when
		/// neither matches, and it is remembered, so repeated lookups of the same missing id return
		/// one instance.
		/// </summary>
		public TileDescription Find(string tileId)
		{
			foreach (var i in Tiles) {
				if (i.Id == tileId) {
					return i;
				}
			}

			foreach (var i in dummyTiles) {
				if (i.Id == tileId) {
					return i;
				}
			}

			TileDescription tileDescription = new TileDescription();
			tileDescription.MakeDummy(tileId);
			dummyTiles.Add(tileDescription);
			return tileDescription;
		}

		/// <summary>
		/// Unlike Find, this never creates a tile. A matching dummy is un-flagged and moved into
		/// Tiles, so an id that comes back in a merge revives the object callers already hold.
		/// </summary>
		TileDescription FindForMerge(string tileId)
		{
			foreach (var i in Tiles) {
				if (i.Id == tileId) {
					return i;
				}
			}
			for (int i = dummyTiles.Count - 1; i >= 0; i--) {
				var tile = dummyTiles[i];
				if (tile.Id == tileId) {
					tile.IsDummy = false;
					dummyTiles.RemoveAt(i);
					Tiles.Add(tile);
					return tile;
				}
			}
			return null;
		}

		void IMergeableEntity.MergeWith(IMergeableEntity entity)
		{
			var source = entity as IsometricTileAtlasDescription;
			if (source == null) {
				return;
			}
			foreach (var t in source.Tiles) {
				var tile = FindForMerge(t.Id);
				// An unknown id adopts the source's own object, while a known id only copies
				// geometry, so references to the existing tile see the new values.
				if (tile == null) {
					Tiles.Add(t);
				} else {
					tile.UV = t.UV;
					tile.Width = t.Width;
					tile.Aspect = t.Aspect;
				}
			}
			// Iterates backwards so RemoveAt does not skip the next element. Tiles absent from the
			// source are kept as dummies instead of being dropped.
			for (int i = Tiles.Count - 1; i >= 0; i--) {
				TileDescription tile = Tiles[i];
				if (source.FindForMerge(tile.Id) == null) {
					Tiles.RemoveAt(i);
					tile.MakeDummy(tile.Id);
					dummyTiles.Add(tile);
				}
			}
		}

		public class TileDescription
		{
			[YuzuMember]
			public string Id { get; set; }

			[YuzuMember]
			public Vector2 UV { get; set; }

			[YuzuMember]
			public float Width { get; set; }

			[YuzuMember]
			public float Aspect { get; set; }

			public bool IsDummy;

			public void MakeDummy(string id)
			{
				Id = id;
				UV = new Vector2(0, 0.5f);
				Width = 1;
				Aspect = 2;
				IsDummy = true;
			}

			/// <summary>
			/// Example: a 1024x512 atlas gives atlasAspect 2, so Width 0.5 with Aspect 2 gives
			/// 0.5*2/2 = 0.5. TryGetTilePoint scales this result by the texture height, just as it
			/// scales Width by the texture width.
			/// </summary>
			public float CalcHeight(Size atlasSize)
			{
				var atlasAspect = (float)atlasSize.Width / (float)atlasSize.Height;
				return Width * atlasAspect / Aspect;
			}
		}

		public static IsometricTileAtlasDescription Get(string fileName)
		{
			// ReloadCache takes the same lock, so a Get cannot observe a cached instance while it
			// is being merged.
			lock (typeof(IsometricTileAtlasDescription)) {
				if (cache.TryGetValue(fileName, out var result)) {
					return result;
				}
				result = E.ReadAsset<IsometricTileAtlasDescription>(E.ForCommon, fileName,
					AssetsManager.CachePolicy.WeakSingleton) ?? new IsometricTileAtlasDescription();
				cache[fileName] = result;
				return result;
			}
		}

		static void ReloadCache()
		{
			lock (typeof(IsometricTileAtlasDescription)) {
				if (!AssetBundle.Initialized)
					return;
				foreach (var item in cache) {
					try {
						// The fresh copy is merged into the cached object rather than replacing
						// it, so instances returned earlier by Get pick up the changes.
						if (
							E.ReadAsset<IsometricTileAtlasDescription>(E.ForCommon, item.Key,
								AssetsManager.CachePolicy.WeakSingleton) is { } i) {
							EntitiesMerging.MergeEntities(item.Value, i);
						}
					} catch (IOException) {
					}
				}
			}
		}
	}
}
