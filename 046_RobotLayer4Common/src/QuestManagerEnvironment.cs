/*
 * Decides what happens when the player lacks quest currency. A counter kept in shared storage
 * records how many times the not-enough-currency screen has been shown. Until the counter reaches
 * a configured target, the screen is shown and the counter goes up. After that, the next match-3
 * level starts if one can be previewed; otherwise the screen is shown without counting.
 */
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Robot.Layer3.Common.Fragments;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer4.Common
{
	public class QuestManagerEnvironment : IQuestManagerEnvironment
	{
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public int WatchedNotEnoughQuestCurrencyCount;

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				QuestManagerEnvironment.Storage result = (Storage)MemberwiseClone();
				return result;
			}
		}

		public enum Setting
		{
			TargetNotEnoughQuestCurrencyShowingCount
		}

		private readonly SettingsProvider<Setting> Settings;

		public QuestManagerEnvironment(SettingsProvider<Setting> settings)
		{
			this.Settings = settings;
		}

		void IQuestManagerEnvironment.OnNotEnoughQuestCurrency(QuestType questType)
		{
			void ShowFragmentNotEnoughQuestCurrency()
			{
				ActivityManager.Instance.GetActivity().AddFragment(FragmentNotEnoughQuestCurrency.Create(), Activity.AddMode.Normal, Fragment.BehaviourType.Independent, questType);
			}

			int watchedCount = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().WatchedNotEnoughQuestCurrencyCount;
			// Example: with a target of 2, the first two calls show the screen (count 0, then 1),
			// and from the third call on the code tries the next level.
			if (watchedCount < this.Settings.GetValue<int>(Setting.TargetNotEnoughQuestCurrencyShowingCount))
			{
				ShowFragmentNotEnoughQuestCurrency();
				AsyncStorage2<SharedStorage>.Change(delegate(ref Storage storage)
				{
					storage.WatchedNotEnoughQuestCurrencyCount++;
				}, true);
			}
			else if (Match3MetaManager.Instance.GetNextLevelPreview(null) != null)
			{
				Match3MetaManager.Instance.TryStartNextLevel(0);
			}
			else
			{
				ShowFragmentNotEnoughQuestCurrency();
			}
		}
	}
}
