/*
 * Extends the game provider for main-sequence levels. After the base win intents, it adds one
 * intent that grants the level's quest currency and reports how far the player still is from a
 * target amount. The currency amount and the target come from the level's custom meta when there
 * is one. When the meta selects the default, the target is read from settings instead.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.QuestSystem;
using Robot.Layer3.Common.Match3Meta;

namespace Robot.Layer4.Common
{
    public class MainSequenceGameProvider : GameProvider
    {
        public MainSequenceGameProvider(SettingsProvider<Settings> settingsProvider, Match3MetaLevelInfo metaLevelInfo, IEventsConsumer eventsConsumer) :
            base(settingsProvider, metaLevelInfo, eventsConsumer)
        {
        }

        protected override List<IIntent> OnBuildWinRewardsIntents()
        {
            // Starts from the level's Resource1Score. A custom meta scales it, and the cast drops
            // the fraction, so 120 with a factor of 1.5 gives 180, and with 0.33 gives 39.
            var resource1ScoreExceptTutorial = LevelPlaySummary.Resource1Score;
            var custom = MetaLevelInfo.FindMetaOrDefault<Match3CustomMeta>();
            if ( custom != null )
                resource1ScoreExceptTutorial = (int)(resource1ScoreExceptTutorial * custom.QuestCurrencyFactor);

            var rewardType = new RewardType();
            rewardType.Items.Add( new QuestManager.QuestCurrencyRewardItem( resource1ScoreExceptTutorial, "Level" ) );

            var earnedRewardTypes = new List<RewardType> { rewardType };

            int? questCurrencyShortageBalance;
            // The shortage is the target minus the currency already gained and this level's
            // amount. For example, a target of 500, 100 gained and 180 from the level give 220. It
            // goes negative once the target is passed, and stays null when there is no meta or the
            // meta says Ignore.
            if ( custom != null && custom.TargetQuestCurrencyType != Match3CustomMeta.TargetType.Ignore )
            {
                var currencyGained = GetRewardItem<QuestManager.QuestCurrencyRewardItemApplied>( Match3GameProvider.RewardSelectType.Common )?.RewardCount ?? 0;
                int targetCount = custom.TargetQuestCurrencyType == Match3CustomMeta.TargetType.Default
                    ? SettingsProvider.GetValueOrDefault<int>( GameProvider.Settings.DefaultTargetQuestCurrencyCount )
                    : custom.TargetQuestCurrencyCount;

                questCurrencyShortageBalance = targetCount - ( currencyGained + resource1ScoreExceptTutorial );
            }
            else
                questCurrencyShortageBalance = null;

            var intents = base.OnBuildWinRewardsIntents();
            intents.Add( new MainSequenceWonIntent( this, rewardType, earnedRewardTypes, questCurrencyShortageBalance ) );

            return intents;
        }

        public class MainSequenceWonIntent : IIntent
        {
            [Yuzu.YuzuMember]
            public List<RewardType> RewardTypes = new List<RewardType>();

            [Yuzu.YuzuMember]
            public int? QuestCurrencyShortageBalance;

            /// <summary>
            /// These two fields carry no Yuzu attribute, and the parameterless constructor leaves
            /// them null. A deserialized intent therefore skips the Earned record, while the
            /// rewards and the shortage still apply.
            /// </summary>
            private readonly MainSequenceGameProvider gameProvider;
            private readonly RewardType earnedRewardType;

            [Obsolete("Yuzu Only")]
            public MainSequenceWonIntent()
            {
            }

            public MainSequenceWonIntent(MainSequenceGameProvider gameProvider, RewardType earnedRewardType,
                List<RewardType> rewardTypes, int? questCurrencyShortageBalance)
            {
                this.gameProvider = gameProvider;
                this.earnedRewardType = earnedRewardType;

                RewardTypes = rewardTypes;
                QuestCurrencyShortageBalance = questCurrencyShortageBalance;
            }

            void IIntent.Handle()
            {
                foreach ( RewardType item in RewardTypes )
                    item.BuildForApplying().TryApply();

                // Records the level reward under Earned so the provider can list it after the
                // level.
                gameProvider?.RewardTypeListByRewardSelectTypeMap[Match3GameProvider.RewardSelectType.Earned ].Add( earnedRewardType );

                // A null shortage leaves the quest manager untouched.
                if ( QuestCurrencyShortageBalance.HasValue )
                    QuestManager.Instance.ChangeQuestCurrencyShortageBalance( QuestCurrencyShortageBalance.Value );
            }
        }
    }
}
