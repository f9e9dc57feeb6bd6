/*
 * Extends the base save-conflict component so that, whenever its state is filled, three groups of
 * number acceptors receive the soft currency, quest currency and next level number read from the
 * storage that GetStorage returns. The constructor creates one reference helper per value, each
 * with a relative default target path. The Yuzu properties pass incoming values to SyncSetWith on
 * those readonly helpers, so the helper instances themselves are never replaced. IsPropertyLocked
 * locks the three reference properties against external edits only.
 */
using System;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using CyvaNex.Common.CloudSave;
using Lime;
using Match3.Meta;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Yuzu;

namespace Robot.Layer3.Common.CloudSave
{
    [TangerineRegisterComponent]
    [TangerineMenuPath("Cloud Save/")]
    [TangerineTooltip(
        "Это компонент, который можно \"повешать на кнопку\". Он будет разрешать конфликт с облачным сейвом либо\n"
        + "в локальную сторону, либо в серверную, все зависит от настроек компонента, также он же может показать дату\n"
        + "изменения сейва, который находится на конфликте, количество софт валюты у игрока, количество\n"
        + "квестовой валюты у игрока и уровень до которого дошел игрок.\n\n"
        + "This is a component that can be \"hung on a button\". It will resolve the conflict with the cloud save\n"
        + "either to the local side or to the server, it all depends on the settings of the component,\n"
        + "it can also show the change date of the save, which is in conflict,  the amount of soft currency\n"
        + "the player has, the amount of quest currency the player has and the level to which the player arrived."
    )]
    public partial class SaveConflictResolveComponent : BaseSaveConflictResolveComponent<SaveConflictResolveComponent>
    {
        /// <summary>
        /// Resolves the acceptors that show soft currency. It is created in the constructor with
        /// relative path SoftCurrency and can only be synced, never reassigned.
        /// </summary>
        private readonly LimeReferenceHelper<INumberAcceptor> softCurrencyReferenceHelper;
        /// <summary>
        /// Same role for quest currency, with default relative path QuestCurrency.
        /// </summary>
        private readonly LimeReferenceHelper<INumberAcceptor> questCurrencyReferenceHelper;
        private readonly LimeReferenceHelper<INumberAcceptor> levelNumberReferenceHelper;

        protected override void FillState(bool animated)
        {
            // The base fill runs first, so the values below are written after the base state is
            // set.
            base.FillState(animated);

            // Fetched once so that all three lookups read from the same storage.
            SharedStorage storage = GetStorage();

            // Every resolved acceptor gets the same value. If no acceptor resolves, nothing is
            // written.
            foreach (var softCurrencyAcceptor in softCurrencyReferenceHelper.EnumerateReferencedInstances())
            {
                softCurrencyAcceptor.Number = PlayerInventory.Instance.GetSoftCurrency(storage);
            }

            foreach (var questCurrencyAcceptor in questCurrencyReferenceHelper.EnumerateReferencedInstances())
            {
                questCurrencyAcceptor.Number = QuestManager.Instance.GetQuestCurrency(storage);
            }

            foreach (var levelNumberAcceptor in levelNumberReferenceHelper.EnumerateReferencedInstances())
            {
                // If the preview is null, ?. yields null and ?? falls back to 1. For example, a
                // storage with no next-level preview shows level 1.
                levelNumberAcceptor.Number = Match3MetaManager.Instance.GetNextLevelPreview(storage)?.LevelNumber ?? 1;
            }
        }

        /// <summary>
        /// The getter exposes the helper. The setter syncs the given value into the existing
        /// helper, which the readonly field requires.
        /// </summary>
        [YuzuMember]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Lime-ссылка на NumberAcceptor, в который присваивать количество софт валюты у игрока\n\n" +
                          "Lime-link to NumberAcceptor, in which to assign the number of soft currency for the player")]
        public LimeReferenceHelper<INumberAcceptor> SoftCurrencyReference
        {
            get => softCurrencyReferenceHelper;
            set => softCurrencyReferenceHelper.SyncSetWith(value);
        }
        
        /// <summary>
        /// Same pattern as SoftCurrencyReference, applied to the quest-currency helper.
        /// </summary>
        [YuzuMember]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Lime-ссылка на NumberAcceptor, в который присваивать количество квестовой валюты у игрока\n\n" +
                          "Lime-link to NumberAcceptor, in which to assign the number of quest currency for the player")]
        public LimeReferenceHelper<INumberAcceptor> QuestCurrencyReference
        {
            get => questCurrencyReferenceHelper;
            set => questCurrencyReferenceHelper.SyncSetWith(value);
        }
        
        /// <summary>
        /// Same pattern again, applied to the level-number helper.
        /// </summary>
        [YuzuMember]
        [Obsolete("Yuzu Only")]
        [TangerineTooltip("Lime-ссылка на NumberAcceptor, в который присваивать текущий уровень до которого дошел игрок\n\n" +
                          "Lime-link to NumberAcceptor, in which to assign the number of current match-3 level for the player")]
        public LimeReferenceHelper<INumberAcceptor> LevelNumberReference
        {
            get => levelNumberReferenceHelper;
            set => levelNumberReferenceHelper.SyncSetWith(value);
        }

        /// <summary>
        /// The setters dereference these helpers, so all three must exist before any property value
        /// is set. This component is their life-cycle provider.
        /// </summary>
        public SaveConflictResolveComponent()
        {
            softCurrencyReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
                lifeCycleProvider: this,
                targetPath: "SoftCurrency",
                targetPathType: ReferenceTargetPathTypeEnum.Relative
            );

            questCurrencyReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
                lifeCycleProvider: this,
                targetPath: "QuestCurrency",
                targetPathType: ReferenceTargetPathTypeEnum.Relative
            );

            levelNumberReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
                lifeCycleProvider: this,
                targetPath: "@LevelNumber",
                targetPathType: ReferenceTargetPathTypeEnum.Relative
            );

            // Runs only after all three helpers have been created.
            CtorPartial();
        }

        /// <summary>
        /// Internal edits are never locked. For external edits, the three reference properties are
        /// locked and every other name defers to the base rule. For example,
        /// ("SoftCurrencyReference", true) returns true, while ("SoftCurrencyReference", false)
        /// returns false.
        /// </summary>
        public override bool IsPropertyLocked(string propertyName, bool isExternal)
        {
            if (!isExternal)
            {
                return false;
            }

            switch (propertyName)
            {
                case nameof(SoftCurrencyReference):
                case nameof(QuestCurrencyReference):
                case nameof(LevelNumberReference):
                    return true;
            }
            // Names not listed above, such as properties declared by the base component, keep the
            // base decision.
            return base.IsPropertyLocked(propertyName, isExternal);
        }
    }
}
