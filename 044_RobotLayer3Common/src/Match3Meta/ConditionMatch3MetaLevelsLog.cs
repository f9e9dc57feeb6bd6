/*
 * Defines an editor-configurable availability condition that counts match-3 meta log records and
 * passes when that count satisfies LogCountRange. On each Match3MetaManager data change the check
 * walks the log and keeps records that pass the version, finished-state and attempts-count
 * filters. Depending on Batching, it either counts every match or stops at the first record that
 * fails. The filter settings are Yuzu-serialized properties whose setters are marked for
 * deserialization only, and the two range helpers are created once in the constructor and updated
 * in place.
 */
using System;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.PlatformInfo;
using CyvaNex.Common;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Meta
{
	[TangerineMenuPath("Match3 Meta/")]
	[TangerineTooltip(
		"Условие проходит, если в логе количество записей с заданным\n" +
		"характеристиками соответствует заданному количеству"
		+ "\n" +
		"The condition passes if the number of records with the specified\n" +
		"characteristics in the log matches the specified number"
	)]
	public class ConditionMatch3MetaLevelsLog : AvailabilityConditionBase
	{
		/// <summary>
		/// NeverMind accepts every record, while Finished and Unfinished test record.IsFinished.
		/// </summary>
		public enum FinishedFilterType
		{
			NeverMind,
			Finished,
			Unfinished,
		}

		public enum VersionFilterType
		{
			All,
			Current,
		}

		/// <summary>
		/// Controls whether counting continues past a record that fails the filters.
		/// </summary>
		public enum BatchingType
		{
			None,
			BreakOnFirstInappropriate,
		}

		private readonly IntValueRangeHelper logCountRangeHelper;
		private readonly IntValueRangeHelper attemptsCountRangeHelper;
		/// <summary>
		/// These initializers apply when serialized data omits the properties, and finishedFilter
		/// starts as NeverMind, the enum's first value.
		/// </summary>
		private VersionFilterType versionFilter = VersionFilterType.Current;
		private FinishedFilterType finishedFilter;
		private BatchingType batching = BatchingType.BreakOnFirstInappropriate;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new DelegatableNaiveConditionSubscription(out subscription,
				holder => {
					Match3MetaManager.Instance.DataChanged.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? leftTime, out int? increment) => {
					increment = null;

					// This is null when PlatformInfoManager.Instance is null; with the Current
					// filter a record then matches only if its own BuildVersion is also null.
					var buildVersion = PlatformInfoManager.Instance?.BuildVersion;
					var records = Match3MetaManager.Instance.EnumerateLog(VersionFilter == VersionFilterType.All);
					var logCount = 0;
					foreach (var record in records) {
						// A record counts only if all three filters pass: version, finished state,
						// and AttemptsCount within AttemptsCountRange.
						var isOk =
							(VersionFilter == VersionFilterType.All || record.BuildVersion == buildVersion) &&
							(FinishedFilter == FinishedFilterType.NeverMind ||
							(FinishedFilter == FinishedFilterType.Finished && record.IsFinished ||
							FinishedFilter == FinishedFilterType.Unfinished && !record.IsFinished)) &&
							AttemptsCountRange.Check(record.AttemptsCount);
						if (isOk) {
							logCount++;
							continue;
						}
						// Log order matters here: for records [match, match, miss, match],
						// BreakOnFirstInappropriate counts 2 while None counts 3.
						if (Batching == BatchingType.BreakOnFirstInappropriate) {
							break;
						}
					}

					leftTime = null;
					// The final count, including 0 for an empty log or one that breaks on its
					// first record, is judged by LogCountRange.
					return LogCountRange.Check(logCount);
				},
				holder => {
					holder.Subscription.Unsubscribe();
				}).Start();
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Фильтр событий лога по версии игры.\n" +
			"All - анализируются вообще все записи\n" +
			"Current - анализируются только записи от текущей версии игры"
			+ "\n" +
			"Filter log events by game version.\n" +
			"All - all records are analyzed in general\n" +
			"Current - only entries from the current version of the game are analyzed"
		)]
		public VersionFilterType VersionFilter
		{
			get => versionFilter;
			[System.Obsolete("Yuzu Only")] set => versionFilter = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Фильтр событий лога по завершенности уровня.\n" +
			"NeverMind - без разницы, анализруется все\n" +
			"Finished - уровень должен быть завершен\n" +
			"Unfinished - уровень должен быть не завершен"
			+ "\n" +
			"Filter log events by level completion.\n" +
			"NeverMind - no difference, everything is analyzed\n" +
			"Finished - the level must be completed\n" +
			"Unfinished - level must not be completed"
		)]
		public FinishedFilterType FinishedFilter
		{
			get => finishedFilter;
			[System.Obsolete("Yuzu Only")] set => finishedFilter = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Как работает складывание событий лога в количество.\n" +
			"None - складывается все, что прошло условия\n" +
			"BreakOnFirstInappropriate - складывается до тех пор,\n" +
			"пока не встретиться хоть одна неподходящая запись"
			+ "\n" +
			"How folding log events into a quantity works.\n" +
			"None - add everything that passed the conditions\n" +
			"BreakOnFirstInappropriate - stacks until at least one\n" +
			"inappropriate entry is encountered"
		)]
		public BatchingType Batching
		{
			get => batching;
			[System.Obsolete("Yuzu Only")] set => batching = value;
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Такое количество попыток должно быть у собтия в логе, чтобы оно прошло"
			+ "\n" +
			"Required number of entries in the log that satisfy all conditions"
		)]
		public IntValueRangeHelper AttemptsCountRange
		{
			get => attemptsCountRangeHelper;
			// The helper field is readonly, so deserialization never replaces it; the incoming
			// value is handed to SyncSetWith on the existing instance that the getter returns.
			[Obsolete("Yuzu only")]
			set => attemptsCountRangeHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Требуемое количество записей в логе, удовлетворяющих всем условиям"
			+ "\n" +
			"Required number of entries in the log that satisfy all conditions"
		)]
		public IntValueRangeHelper LogCountRange
		{
			get => logCountRangeHelper;
			[Obsolete("Yuzu only")]
			set => logCountRangeHelper.SyncSetWith(value);
		}

		public ConditionMatch3MetaLevelsLog() : base()
		{
			// The default count range has both ends at 1, each marked Include.
			logCountRangeHelper = new IntValueRangeHelper(
				1, IntValueRangeHelper.EntryType.Include,
				1, IntValueRangeHelper.EntryType.Include
			);
			// The default attempts range has both ends marked EntryType.Infinity rather than
			// Include.
			attemptsCountRangeHelper = new IntValueRangeHelper(
				0, IntValueRangeHelper.EntryType.Infinity,
				0, IntValueRangeHelper.EntryType.Infinity
			);
		}
	}
}
