/*
 * Holds per-level match-3 settings that Yuzu serializes, and combines several of them into one
 * through IMergeableEntity.MergeWith. Each field has its own merge rule. Flags are OR-ed, except
 * IsSpendsHealth, which is AND-ed. Target types are overridden only by a non-Default value, and
 * counts are summed. Paths are overridden only by a non-empty string, and currency factors are
 * multiplied. The field defaults (false, Default, 0, null, true for IsSpendsHealth and 1.0 for
 * both factors) are neutral under these rules, so merging in a freshly built instance changes
 * nothing.
 */
using System;
using Cyvinix.Core1.Common.Utils;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta
{

	public class Match3CustomMeta : IMergeableEntity
	{
		/// <summary>
		/// In MergeWith, Default means "leave the current target type alone"; Add and Ignore are
		/// only copied here, never interpreted.
		/// </summary>
		public enum TargetType
		{
			Default,
			Add,
			Ignore,
		}

		/// <summary>
		/// Every YuzuMember property is serialized by Yuzu, and its setter carries an Obsolete mark
		/// naming Yuzu as the only intended caller.
		/// </summary>
		[YuzuMember]
		public bool IsAutoStartLevel
		{
			get { return isAutoStartLevel; }
			[Obsolete("Yuzu Only")]
			set { isAutoStartLevel = value; }
		}

		[YuzuMember]
		public bool IsSpendsHealth
		{
			get { return isSpendsHealth; }
			[Obsolete("Yuzu Only")]
			set { isSpendsHealth = value; }
		}

		[YuzuMember]
		public bool IsExitForbidden
		{
			get { return isExitForbidden; }
			[Obsolete("Yuzu Only")]
			set { isExitForbidden = value; }
		}

		[YuzuMember]
		public TargetType TargetQuestCurrencyType
		{
			get { return targetQuestCurrencyType; }
			[Obsolete("Yuzu Only")]
			set { targetQuestCurrencyType = value; }
		}

		[YuzuMember]
		public int TargetQuestCurrencyCount
		{
			get { return targetQuestCurrencyCount; }
			[Obsolete("Yuzu Only")]
			set { targetQuestCurrencyCount = value; }
		}

		[YuzuMember]
		public TargetType TargetSoftCurrencyType
		{
			get { return targetSoftCurrencyType; }
			[Obsolete("Yuzu Only")]
			set { targetSoftCurrencyType = value; }
		}

		[YuzuMember]
		public int TargetSoftCurrencyCount
		{
			get { return targetSoftCurrencyCount; }
			[Obsolete("Yuzu Only")]
			set { targetSoftCurrencyCount = value; }
		}

		[YuzuMember]
		public string FragmentMatch3ExitingPath
		{
			get { return fragmentMatch3ExitingPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3ExitingPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3LoadingPath
		{
			get { return fragmentMatch3LoadingPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3LoadingPath = value; }
		}

		[YuzuMember]
		public string CustomBoardPath
		{
			get { return customBoardPath; }
			[Obsolete("Yuzu Only")]
			set { customBoardPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3WinBackgroundPath
		{
			get { return fragmentMatch3WinBackgroundPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3WinBackgroundPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3WinPath
		{
			get { return fragmentMatch3WinPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3WinPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3WinRewardsPath
		{
			get { return fragmentMatch3WinRewardsPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3WinRewardsPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3GreetingsPath
		{
			get { return fragmentMatch3GreetingsPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3GreetingsPath = value; }
		}

		[YuzuMember]
		public string FragmentMatch3MenuPath
		{
			get { return fragmentMatch3MenuPath; }
			[Obsolete("Yuzu Only")]
			set { fragmentMatch3MenuPath = value; }
		}

		[YuzuMember]
		public bool IsSkipCompliments
		{
			get { return isSkipCompliments; }
			[Obsolete("Yuzu Only")]
			set { isSkipCompliments = value; }
		}

		[YuzuMember]
		public float QuestCurrencyFactor
		{
			get { return questCurrencyFactor; }
			[Obsolete("Yuzu Only")]
			set { questCurrencyFactor = value; }
		}

		[YuzuMember]
		public float SoftCurrencyFactor
		{
			get { return softCurrencyFactor; }
			[Obsolete("Yuzu Only")]
			set { softCurrencyFactor = value; }
		}

		[YuzuMember]
		public bool IsForbiddenForTournament
		{
			get { return isForbiddenForTournament; }
			[Obsolete("Yuzu Only")]
			set { isForbiddenForTournament = value; }
		}

		[YuzuMember]
		public bool IsBoardDrawingDisabled
		{
			get { return isBoardDrawingDisabled; }
			[Obsolete("Yuzu Only")]
			set { isBoardDrawingDisabled = value; }
		}

		/// <summary>
		/// Any entity that is not a Match3CustomMeta, including null, is ignored. Otherwise this
		/// instance is updated in place with the other meta's values, so for paths and target types
		/// the last merged non-neutral value wins.
		/// </summary>
		void IMergeableEntity.MergeWith(IMergeableEntity entity)
		{
			var meta = entity as Match3CustomMeta;
			if (meta == null)
				return;

			IsAutoStartLevel |= meta.IsAutoStartLevel;
			// AND rule: health is spent only if every merged meta says so. This is why the field
			// defaults to true.
			IsSpendsHealth   &= meta.IsSpendsHealth;
			IsExitForbidden  |= meta.IsExitForbidden;

			// A Default type never overwrites a type set by an earlier meta. Merging Add, then
			// Default, leaves Add.
			if (meta.TargetQuestCurrencyType != TargetType.Default)
				TargetQuestCurrencyType = meta.TargetQuestCurrencyType;
			// Counts accumulate across merges, for example 10 merged with 5 gives 15.
			TargetQuestCurrencyCount += meta.TargetQuestCurrencyCount;

			if (meta.TargetSoftCurrencyType != TargetType.Default)
				TargetSoftCurrencyType = meta.TargetSoftCurrencyType;
			TargetSoftCurrencyCount += meta.TargetSoftCurrencyCount;

			// A null or empty path never clears one set earlier, and a later non-empty path
			// replaces it.
			if (!string.IsNullOrEmpty(meta.FragmentMatch3ExitingPath))
				FragmentMatch3ExitingPath = meta.FragmentMatch3ExitingPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3LoadingPath))
				FragmentMatch3LoadingPath = meta.FragmentMatch3LoadingPath;

			if (!string.IsNullOrEmpty(meta.CustomBoardPath))
				CustomBoardPath = meta.CustomBoardPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3WinBackgroundPath))
				FragmentMatch3WinBackgroundPath = meta.FragmentMatch3WinBackgroundPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3WinPath))
				FragmentMatch3WinPath = meta.FragmentMatch3WinPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3WinRewardsPath))
				FragmentMatch3WinRewardsPath = meta.FragmentMatch3WinRewardsPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3GreetingsPath))
				FragmentMatch3GreetingsPath = meta.FragmentMatch3GreetingsPath;

			if (!string.IsNullOrEmpty(meta.FragmentMatch3MenuPath))
				FragmentMatch3MenuPath = meta.FragmentMatch3MenuPath;

			IsSkipCompliments |= meta.IsSkipCompliments;
			IsForbiddenForTournament |= meta.IsForbiddenForTournament;
			IsBoardDrawingDisabled |= meta.IsBoardDrawingDisabled;

			// Factors compound, for example 1.5 merged with 2 gives 3. A factor of 0 keeps the
			// result at 0 for every later merge.
			QuestCurrencyFactor *= meta.QuestCurrencyFactor;
			SoftCurrencyFactor  *= meta.SoftCurrencyFactor;
		}

		private bool isAutoStartLevel;
		/// <summary>
		/// True rather than false so that the AND in MergeWith has a neutral starting value.
		/// </summary>
		private bool isSpendsHealth = true;
		private bool isExitForbidden;
		private TargetType targetQuestCurrencyType;
		private int targetQuestCurrencyCount;
		private TargetType targetSoftCurrencyType;
		private int targetSoftCurrencyCount;
		private string fragmentMatch3ExitingPath;
		private string fragmentMatch3LoadingPath;
		private string customBoardPath;
		private string fragmentMatch3WinBackgroundPath;
		private string fragmentMatch3WinPath;
		private string fragmentMatch3WinRewardsPath;
		private string fragmentMatch3GreetingsPath;
		private string fragmentMatch3MenuPath;
		private bool isSkipCompliments;
		/// <summary>
		/// 1.0 is the neutral value for the multiplication in MergeWith.
		/// </summary>
		private float questCurrencyFactor = 1.0f;
		private float softCurrencyFactor = 1.0f;
		private bool isForbiddenForTournament;
		private bool isBoardDrawingDisabled;
	}
}
