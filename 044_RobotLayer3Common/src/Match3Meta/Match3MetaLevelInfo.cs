/*
 * Describes one level in the meta sequence and supplies its metadata objects on demand. The
 * metadata list is built by a factory on first access and then cached. ResetContent swaps in a new
 * factory and drops the cache, so the next lookup rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Robot.Layer3.Common.Match3Game;

namespace Robot.Layer3.Common.Match3Meta
{
	public class Match3MetaLevelInfo : IMatch3LevelPreview, Match3GameProvider.IMetadataProvider
	{
		public int LevelNumber { get; }

		public readonly Match3LevelId LevelId;
		public readonly Match3LevelInfo LevelInfo;

		private Func<List<object>> metadataCollectionFactory;
		private List<object> metadataCollection;

		public Match3MetaLevelInfo(
			int levelNumber,
			Match3LevelId levelId,
			Match3LevelInfo levelInfo,
			Func<List<object>> metadataCollectionFactory)
		{
			LevelId = levelId;
			LevelInfo = levelInfo;
			LevelNumber = levelNumber;
			this.metadataCollectionFactory = metadataCollectionFactory;
		}

		/// <summary>
		/// Returns the first item in list order that is an M. With several matches, later ones are
		/// never seen.
		/// </summary>
		public bool TryFindMeta<M>(out M meta)
		{
			foreach (var metaItem in GetMetadataCollection())
			{
				if (metaItem is M metadataInterface)
				{
					meta = metadataInterface;
					return true;
				}
			}

			meta = default;
			return false;
		}

		/// <summary>
		/// Yields default(M), meaning null for reference types, when no item matches.
		/// </summary>
		public M FindMetaOrDefault<M>()
		{
			TryFindMeta<M>(out var meta);
			return meta;
		}

		internal void ResetContent(Func<List<object>> metadataCollectionFactory)
		{
			this.metadataCollectionFactory = metadataCollectionFactory;
			this.metadataCollection = null;
		}

		private List<object> GetMetadataCollection()
		{
			// The factory runs only when nothing is cached, so it is called once per ResetContent.
			return metadataCollection ?? (metadataCollection = metadataCollectionFactory());
		}

		IEnumerable<M> Match3GameProvider.IMetadataProvider.EnumerateMeta<M>() => GetMetadataCollection().OfType<M>();
	}
}
