/*
 * Loads match-3 tutorial definitions and timings from settings assets once, indexes them, and
 * exposes per-tutorial Items whose passed state lives in shared async storage. Activate builds the
 * single Instance. Callers then look tutorials up by id, by legacy enum or directly, and get
 * timings by id with a Default fallback. Item.Pass and Item.Reset add or remove the tutorial id in
 * the stored passed list, while the enabled and show-every-time flags are read from local storage.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Yuzu;
using Match3TutTiming = Match3.Game.Tutorial.Match3TutorialTiming;
using Match3TutType = Match3.Game.Tutorial.TutorialType;

namespace Robot.Layer3.Common.Match3Tutorials
{
	using Lime;

	// ReSharper disable once UnusedType.Global
	public class Match3TutorialsManager
	{
		/// <summary>
		/// Pairs a tutorial definition with its passed state as read when the Item was created;
		/// Stat does not follow later Pass or Reset calls.
		/// </summary>
		public class Item
		{
			public readonly Match3TutorialType Type;
			public readonly ItemStat Stat;

			public Item(Match3TutorialType type, ItemStat stat)
			{
				Type = type;
				Stat = stat;
			}

			/// <summary>
			/// The check before changing storage keeps an id from being added twice to the passed
			/// list.
			/// </summary>
			public void Pass()
			{
				if (!AsyncStorage2<SharedStorage>.Instance.Get<Storage>().PassedMatch3Tutorials.Contains(Type.Id)) {
					AsyncStorage2<SharedStorage>.Change((ref Storage storage) => storage.PassedMatch3Tutorials.Add(Type.Id));
				}
			}

			public void Reset()
			{
				if (AsyncStorage2<SharedStorage>.Instance.Get<Storage>().PassedMatch3Tutorials.Contains(Type.Id)) {
					AsyncStorage2<SharedStorage>.Change((ref Storage storage) => storage.PassedMatch3Tutorials.Remove(Type.Id));
				}
			}

			public bool IsAvailable(IContextSeeker contextSeeker)
			{
				return Type.AvailabilityConditions.CheckImmediately(contextSeeker);
			}

			public bool IsReadyToAppear(IContextSeeker contextSeeker)
			{
				// A tutorial with no appearance conditions is always ready to appear.
				return Type.AppearanceConditions?.CheckImmediately(contextSeeker) ?? true;
			}
		}

		public enum ItemStat
		{
			None,
			Passed
		}

		public static Match3TutorialsManager Instance { get; private set; }

		private class LocalStorage : IAsyncStorage2Member
		{
			[YuzuMember]
			public bool IsMatch3TutorialsEnabled = true;

			[YuzuMember]
			public bool IsShowMatch3TutorialsEveryTime;

			void IAsyncStorage2Member.OnChanged() { }
			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (LocalStorage)MemberwiseClone();
		}

		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public List<string> PassedMatch3Tutorials = new List<string>();

			void IAsyncStorage2Member.OnChanged() { }

			/// <summary>
			/// Copying the list keeps a clone and the original from sharing one
			/// PassedMatch3Tutorials list.
			/// </summary>
			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				var copy = (Storage)MemberwiseClone();
				copy.PassedMatch3Tutorials = new List<string>(PassedMatch3Tutorials);
				return copy;
			}
		}

		private readonly List<Match3TutorialType> tutorialTypes;
		private readonly Dictionary<string, Match3TutorialType> tutorialTypeById;
		private readonly Dictionary<Match3TutType, Match3TutorialType> tutorialTypeByLegacy;
		private readonly Dictionary<string, Match3TutTiming> tutorialTimingById;

		public Match3TutorialsManager(string typesPath, string timingPath)
		{
			tutorialTypes = PersistenceLibrary.ReadAsset<List<Match3TutorialType>>(
				PersistenceLibrary.ForSettings,
				typesPath,
				AssetsManager.CachePolicy.Immutable,
				null
			);
			// ToDictionary throws if two types share an Id or a LegacyType, so each must be unique
			// in the asset.
			tutorialTypeById = tutorialTypes.ToDictionary(type => type.Id);
			tutorialTypeByLegacy = tutorialTypes.ToDictionary(type => type.LegacyType);

			tutorialTimingById = PersistenceLibrary.ReadAsset<List<Match3TutTiming>>(
				PersistenceLibrary.ForSettings,
				timingPath,
				AssetsManager.CachePolicy.Immutable,
				null
			).ToDictionary(timing => timing.Id);
		}

		private void Initialize()
		{
		}

		public ReadOnlyCollection<Match3TutorialType> GetTutorialTypes()
		{
			return tutorialTypes.AsReadOnly();
		}

		/// <summary>
		/// This is a plain cast with no range check, so any int is accepted, even one with no named
		/// member.
		/// </summary>
		public Match3TutType ConvertIntToLegacyType(int type) => (Match3TutType)type;

		public Item GetItem(string id)
		{
			// An unknown id returns null instead of throwing.
			tutorialTypeById.TryGetValue(id, out var type);
			return type != null ? GetItem(type) : null;
		}

		public Item GetItem(Match3TutType tutorialType)
		{
			tutorialTypeByLegacy.TryGetValue(tutorialType, out var type);
			return type != null ? GetItem(type) : null;
		}

		public Item GetItem(Match3TutorialType type)
		{
			return new Item(
				type, AsyncStorage2<SharedStorage>.Instance.Get<Storage>().PassedMatch3Tutorials.Contains(type.Id) ? ItemStat.Passed : ItemStat.None
			);
		}

		public Match3TutTiming GetTiming(Match3TutType tutorialType)
		{
			return GetTiming(tutorialType.ToString());
		}

		public Match3TutTiming GetTiming(string tutorialId)
		{
			// Falls back to the entry with id Default and returns null only when neither exists.
			// For example, GetTiming(type) first looks up the enum's ToString name.
			return tutorialTimingById.TryGetValue(tutorialId, out var timing)
				||tutorialTimingById.TryGetValue("Default", out timing) ? timing : null;
		}

		public bool IsTutorialsEnabled()
		{
			return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().IsMatch3TutorialsEnabled;
		}

		public bool IsShowTutorialsEveryTime()
		{
			return AsyncStorage2<LocalUnsafeStorage>.Instance.Get<LocalStorage>().IsShowMatch3TutorialsEveryTime;
		}

		public static void Activate(string typesPath, string timingPath)
		{
			// Activation is one-time, and a second call throws.
			if (Instance != null) {
				throw new InvalidOperationException("Match3TutorialsManager already activated");
			}
			Instance = new Match3TutorialsManager(typesPath, timingPath);
			Instance.Initialize();
		}
	}
}
