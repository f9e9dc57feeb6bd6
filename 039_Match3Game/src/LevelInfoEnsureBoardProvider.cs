using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Yuzu;

namespace Match3.Game
{
	/// <summary>
	/// Caches boards per level. Plain LogicBoard requests go into a weak table keyed by LevelInfo
	/// and checked against its Hash. Every derived type shares one single-entry slot, so asking for
	/// a second level evicts the first.
	/// </summary>
	public class LevelInfoEnsureBoardProvider : Match3GlobalEnvironment.IBoardProvider
	{
		private LogicBoard singleCachedLogicBoard;
		private LevelInfo levelInfoForSingleCachedLogicBoard;
		/// <summary>
		/// Weak keys let an entry vanish once its LevelInfo is collected. The stored hash drops a
		/// board whose level data changed after caching.
		/// </summary>
		private readonly System.Runtime.CompilerServices.ConditionalWeakTable<LevelInfo, System.Tuple<LogicBoard, string>> cachedLogicBoards =
			new System.Runtime.CompilerServices.ConditionalWeakTable<LevelInfo, System.Tuple<LogicBoard, string>>();
		private readonly Dictionary<Type, Func<int, LogicBoard>> constructors = new Dictionary<Type, Func<int, LogicBoard>>();

		public LevelInfoEnsureBoardProvider()
		{
			constructors.Add(typeof(LogicBoard), version => new LogicBoard(version));
			constructors.Add(typeof(Board), version => new Board(version));
			constructors.Add(typeof(PlayBoard), version => new PlayBoard(version));
		}

		/// <summary>
		/// Replaces any existing factory for T, including the built-in ones. The factory receives
		/// the requested version.
		/// </summary>
		public void RegisterBoardCreation<T>(Func<int, LogicBoard> creation) where T : LogicBoard
		{
			constructors[typeof(T)] = creation;
		}

		/// <summary>
		/// Returns the LogicBoard from cache for the presented level info.
		/// </summary>
		/// <param name="levelInfo">Level information for which the logic board is intended.</param>
		/// <returns>The LogicBoard if has (independently of the type), otherwise null.</returns>
		private LogicBoard CheckCachedLogicBoard(LevelInfo levelInfo)
		{
			Tuple<LogicBoard, string> tuple;
			if (!cachedLogicBoards.TryGetValue(levelInfo, out tuple))
			{
				return null;
			}
			// The hash differs when the level was edited after caching. The stale entry is removed
			// so that Add can store a fresh board later.
			if (tuple.Item2 != levelInfo.Hash)
			{
				cachedLogicBoards.Remove(levelInfo);
				return null;
			}
			return tuple.Item1;
		}

		/// <summary>
		/// Checks if there is a <see cref="LogicBoard"/> of type <see cref="TBoard"/> for presented level info.
		/// </summary>
		/// <param name="levelInfo">Level information for which the logic board is intended.</param>
		/// <returns>True if has the TBoard board, otherwise false.</returns>
		private bool HasBoard<TBoard>(LevelInfo levelInfo) where TBoard : LogicBoard
		{
			if (typeof(TBoard) != typeof(LogicBoard))
			{
				return levelInfoForSingleCachedLogicBoard == levelInfo && singleCachedLogicBoard is TBoard;
			}
			return CheckCachedLogicBoard(levelInfo) is TBoard;
		}

		/// <summary>
		/// Returns a <see cref="LogicBoard"/> of type <see cref="TBoard"/> for presented level info.
		/// </summary>
		/// <param name="levelInfo">Level information for which the logic board is intended.</param>
		/// <param name="version">Expected version of the <see cref="LogicBoard"/>.</param>
		/// <param name="cloneIt"><code>True</code> if a clone of the board should be returned. Default is <code>false</code>.</param>
		/// <param name="beforeCreating">An action performed before creating. Don't use it for other purposes.</param>
		/// <returns>Returns a <see cref="LogicBoard"/> of type <see cref="TBoard"/> for presented level info.</returns>
		/// <typeparam name="TBoard"> is LogicBoard type.</typeparam>
		public TBoard GetBoard<TBoard>(LevelInfo levelInfo, int version, Action<TBoard> beforeCreating, bool cloneIt = false) where TBoard : LogicBoard
		{
			// This is read before loading, because loading fills the cache and would make every
			// board look already created.
			var hasBoard = HasBoard<TBoard>(levelInfo);
			// Loads without calling Create, so beforeCreating sees the board in its pre-creation
			// state.
			var result = GetBoard<TBoard>(levelInfo, version, false, cloneIt);

			// Allow users to edit board before performing creation.
			if (beforeCreating != null)
			{
				beforeCreating(result);
			}

			// Cached boards were created on an earlier call and are returned as they are. Clones
			// are always fresh and need Create.
			if (!hasBoard || cloneIt)
			{
				result.Create();
			}

			return result;
		}

		private TBoard GetBoard<TBoard>(LevelInfo levelInfo, int version, bool createAfterLoad = true, bool cloneIt = false) where TBoard : LogicBoard
		{
			var resType = typeof(TBoard);

			LogicBoard res;

			if (resType == typeof(LogicBoard))
			{
				res = CheckCachedLogicBoard(levelInfo);
				// The table is only filled here when the entry is missing. A clone is built but
				// never stored.
				if (cloneIt || !HasBoard<TBoard>(levelInfo))
				{
					res = LoadLogicBoard(levelInfo, version, createAfterLoad, resType);
					if (!cloneIt)
					{
						cachedLogicBoards.Add(levelInfo, Tuple.Create(res, levelInfo.Hash));
					}
				}
			}
			else
			{
				res = singleCachedLogicBoard;
				// The slot is compared by LevelInfo reference only, not by Hash, so edits to the
				// same LevelInfo are not detected here.
				if (cloneIt || !HasBoard<TBoard>(levelInfo))
				{
					res = LoadLogicBoard(levelInfo, version, createAfterLoad, resType);
					if (!cloneIt)
					{
						singleCachedLogicBoard = res;
						levelInfoForSingleCachedLogicBoard = levelInfo;
					}
				}
			}
			// The single slot is reloaded when it holds a board of another derived type.
			return res as TBoard;
		}

		private LogicBoard LoadLogicBoard(LevelInfo levelInfo, int version, bool createAfterLoad, Type resType)
		{
			if (!constructors.TryGetValue(resType, out var func))
			{
				throw new KeyNotFoundException($"You need to register '{resType}' constructor in LevelInfoEnsureBoardProvider");
			}
			var res = func(version);
			try
			{
				res.LoadFromString(levelInfo.board, createAfterLoad);
			}
			catch (Exception)
			{
				// The half-loaded board is thrown away and replaced by a fresh empty one of the
				// same version.
				res = func(version);
				// it's important to construct full final object even in case of corrupt boards
				if (createAfterLoad)
				{
					res.Create();
				}
			}
			return res;
		}
	}
}
