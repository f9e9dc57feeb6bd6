/*
 * Gives the safe event system fixed scene paths for its purchase result, event info and
 * purchasable info fragments, and turns a score count into a soft currency reward.
 */
using Cyvinix.Core2.Common.RewardSystem;
using CyvaNex.Common.SafeEventSystem;
using static Robot.Layer3.Common.Player.PlayerInventory;

namespace Robot.Layer4.Common
{
	public class SafeEventEnvironment : SafeEventManager.IEnvironment
	{
		public IRewardItem BuildRewardItemByScoresCount(int scoreCount)
		{
			// The score count is passed as the first argument; the second is the same 100 for
			// every call.
			return new SoftCurrencyRewardItem(scoreCount, 100);
		}

		public string GetPurchaseSuccessFragmentPath()
		{
			return "Group_SafeEvent/Assets_Fragments/Scenes/FragmentPurchaseSuccess";
		}

		public string GetPurchaseErrorFragmentPath()
		{
			return "Group_SafeEvent/Assets_Fragments/Scenes/FragmentPurchaseError";
		}

		public string GetPurchaseCanceledFragmentPath()
		{
			return "Group_SafeEvent/Assets_Fragments/Scenes/FragmentPurchaseCanceled";
		}

		public string GetEventInfoFragmentPath()
		{
			return "Group_SafeEvent/Assets_Fragments/Scenes/FragmentEventInfo";
		}

		public string GetEarnScoresFragmentPath()
		{
			// No earn-scores fragment is supplied, so callers get null here.
			return null;
		}

		public string GetEventPurchasableInfoFragmentPath()
		{
			return "Group_SafeEvent/Assets_Fragments/Scenes/FragmentEventPurchasableInfo";
		}
	}
}
