/*
 * Registers parsers that turn server boxes into changes to coins, infinite-lives time, level
 * progress and quest currency. Each parser inspects a raw box and returns an action only for its
 * own type index and content, otherwise null. Type index 4 applies Amount as a change. Type index
 * 5 mostly treats Amount as the wanted value and applies the difference from the current one.
 * Level and quest-currency changes go through the cheat-action interfaces passed in.
 */
using System;
using CyvaNex.Common.CloudSave;
using Cyvinix.Solvelix.Common.CloudSave;
using Lime;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;

namespace Robot.Layer4.Common
{
	public static class SolvelixEnvironment
	{
		public static void RegisterSolvelixServerBoxes(QuestManager.ICheatActions questManagerCheatActions, Match3MetaManager.ICheatActions match3MetaManagerCheatActions)
		{
			// A positive Amount earns coins, a negative one spends its absolute value, and zero
			// does nothing.
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 4 && rawBox.Content == "Coins") ? delegate
			{
				if (rawBox.Amount > 0)
				{
					PlayerInventory.Instance.EarnSoftCurrency(rawBox.Amount, 0);
				}
				else if (rawBox.Amount < 0)
				{
					PlayerInventory.Instance.SpendSoftCurrency(rawBox.Amount.Abs());
				}
			} : null));
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 5 && rawBox.Content == "Coins") ? delegate
			{
				// Example: a balance of 120 and an Amount of 100 give a difference of -20, so 20
				// coins are spent.
				int difference = rawBox.Amount - PlayerInventory.Instance.SoftCurrency;
				if (difference > 0)
				{
					PlayerInventory.Instance.EarnSoftCurrency(difference, 0);
				}
				else if (difference < 0)
				{
					PlayerInventory.Instance.SpendSoftCurrency(difference.Abs());
				}
			} : null));
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 4 && rawBox.Content == "InfinityLives") ? delegate
			{
				PlayerHealth.Instance.AddInfinityHealthTime(rawBox.Amount, "ServerBox");
			} : null));
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 5 && rawBox.Content == "InfinityLives") ? delegate
			{
				// A positive target adds its gap to the current time; zero or a negative value
				// adds minus the current time.
				if (rawBox.Amount > 0)
				{
					double difference = rawBox.Amount - PlayerHealth.Instance.InfinityHealthTime;
					PlayerHealth.Instance.AddInfinityHealthTime(difference, "ServerBox");
				}
				else
				{
					PlayerHealth.Instance.AddInfinityHealthTime(-PlayerHealth.Instance.InfinityHealthTime, "ServerBox");
				}
			} : null));
			// One parser serves both index 4, which shifts progress by Amount, and index 5, which
			// sets progress to Amount minus 2.
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 4 && rawBox.Content == "Level") ? delegate
			{
				match3MetaManagerCheatActions.ShiftProgress(rawBox.Amount);
			} : ((rawBox.BoxTypeIndex == 5 && rawBox.Content == "Level") ? delegate
			{
				match3MetaManagerCheatActions.SetProgress(rawBox.Amount - 2);
			} : null)));
			SolvelixServerBoxesManager.Instance.RegisterParser(new SolvelixServerBoxesManager.DelegatableBoxParser((SolvelixServerBoxesManager.RawServerBox rawBox) => (rawBox.BoxTypeIndex == 4 && rawBox.Content == "QuestCurrency") ? delegate
			{
				// Any Amount that is not positive, including zero, goes to the spend branch.
				if (rawBox.Amount > 0)
				{
					questManagerCheatActions.EarnQuestCurrency(rawBox.Amount, "ServerBox");
				}
				else
				{
					questManagerCheatActions.SpendQuestCurrency(rawBox.Amount.Abs(), "ServerBox");
				}
			} : ((rawBox.BoxTypeIndex == 5 && rawBox.Content == "QuestCurrency") ? delegate
			{
				// Example: currency 30 and Amount 50 give a difference of 20, which is earned;
				// equal values spend 0.
				int difference = rawBox.Amount - QuestManager.Instance.QuestCurrency;
				if (difference > 0)
				{
					questManagerCheatActions.EarnQuestCurrency(difference, "ServerBox");
				}
				else
				{
					questManagerCheatActions.SpendQuestCurrency(difference.Abs(), "ServerBox");
				}
			} : null)));
		}
	}
}
