/*
 * A list entity describing one reward item. It fills a placeholder widget using the suggested
 * number and text acceptors, applies itself, and can be combined with other items through
 * TryMergeWith and CloneForMerge.
 */
using System.Collections.Generic;
using Lime;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using static Cyvinix.Core1.Common.Tools.RainbowMenu;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core2.Common.RewardSystem
{
	public interface IRewardItem : IListEntity
	{
		string GetModeMarkerId();

		void Fill(
			Widget placeholder,
			IEnumerable<INumberAcceptor> suggestedNumberAcceptors,
			IEnumerable<ITextAcceptor> suggestedTextAcceptors);

		void Apply();
		IRewardItem BuildForApplying();
		bool TryMergeWith(IRewardItem another);
		IRewardItem CloneForMerge();
	}
}
