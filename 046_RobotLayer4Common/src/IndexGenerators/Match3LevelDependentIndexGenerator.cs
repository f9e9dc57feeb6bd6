/*
 * Index generator that maps the next Match 3 level number onto the thresholds in IndexIntervals,
 * recomputing whenever Match3MetaManager raises LevelChanged. The check scans the thresholds from
 * the end and returns the highest position whose threshold is below the level number. It returns
 * null when there is no next level or when the level is not above any threshold.
 */
using Cyvinix.Core1.Common.Indexes;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common;
using Lime;
using Robot.Layer3.Common.Match3Meta;
using System;
using System.Collections.Generic;
using Yuzu;

namespace Robot.Layer4.Common.IndexGenerators
{
	[TangerineTooltip("Индекс генерируется в зависимости от текущего уровня Матч3 по интервалам.\n\nThe index is generated depending on the current Match3 level by intervals.")]
	public class Match3LevelDependentIndexGenerator : IIndexGenerator
	{
		void IIndexGenerator.Subscribe(out IIndexGeneratorSubscription subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveIndexGeneratorSubscription(
				out subscription,
				holder =>
				{
					Match3MetaManager.Instance.LevelChanged.Subscribe(ref holder.Subscription, null, onChanged);
				},
				(out TimeSpan? time) =>
				{
					time = null;

					var nextLevelPreview = Match3MetaManager.Instance.GetNextLevelPreview();
					if (nextLevelPreview == null)
					{
						return null;
					}

					var levelNumber = nextLevelPreview.LevelNumber;
					// The comparison is strict. With intervals [0, 10, 25], level 30 gives 2,
					// level 11 gives 1, level 10 gives 0, and level 0 gives null. For ascending
					// thresholds, the backward scan picks the last interval the level has passed.
					for (int i = IndexIntervals.Count - 1; i >= 0; i--)
					{
						if (levelNumber > IndexIntervals[i])
						{
							return i;
						}
					}

					return null;
				},
				holder =>
				{
					holder.Subscription.Unsubscribe();
				}).Start();
		}

		private List<int> indexIntervals;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Интервалы, от которых считается индекс. Выбирается первый индекс, значение из массива которого меньше\nтекущего номера уровня.\n\nThe intervals from which the index is calculated. The first index is selected whose value from the array\nis less than the current level number.")]
		public List<int> IndexIntervals
		{
			get => indexIntervals;
			[Obsolete("Yuzu Only")]
			set => indexIntervals = value;
		}
	}
}
