/*
 * Binds SafeEventManager data to widgets found relative to the owning node. SafeEventItem is a
 * read-only snapshot of one event state, and FillState copies its reward, error text, store price,
 * score thresholds and progress into the referenced acceptors. The fill helper is started when the
 * owner enters the game and stopped when it leaves. Buy and show buttons forward their clicks to
 * the manager's Purchase and ShowInfo.
 */
extern alias YuzuToYuzuHelpers;
using System;
using System.Linq;
using Lime;
using YuzuToYuzuHelpers::Yuzu;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.CitronLifeCycle;
using CyvaNex.Common.InAppPurchase;
using CyvaNex.Common.SafeEventSystem;
using Cyvinix.Core1.Common;
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.SafeEventSystem
{
    /// <summary>
    /// Immutable snapshot that SafeEventManager.GetItem returns; FillState reads it once per
    /// refresh, so a change on the manager shows only after the next fill.
    /// </summary>
    public class SafeEventItem
    {
        public readonly SafeEventDescription Description;
        public readonly SafeEventManager.SafeEventState State;
        public readonly RewardType RewardType;
        public readonly int ScoreCount;
        public readonly string ErrorMessage;
        public readonly bool IsWatched;
        public readonly bool IsPurchasableInfoWatched;

        public SafeEventItem(SafeEventDescription description, SafeEventManager.SafeEventState state, RewardType rewardType, int scoreCount, string errorMessage, bool isWatched, bool isPurchasableInfoWatched)
        {
            Description = description;
            State = state;
            RewardType = rewardType;
            ScoreCount = scoreCount;
            ErrorMessage = errorMessage;
            IsWatched = isWatched;
            IsPurchasableInfoWatched = isPurchasableInfoWatched;
        }
    }

    [TangerineRegisterComponent]
    [TangerineMenuPath("Safe Event/")]
    [TangerineTooltip(
@"Компонент необходим для отображения всех возможных параметров SafeEventManager.

The component is needed to display all possible SafeEventManager parameters.")]
    public partial class SafeEventComponent : CitronComponent<SafeEventComponent>, IPropertyLocker
    {
        FillStateHelper fillStateHelper;
        public bool IsWatchedByPlayer = true;
        bool useRealValue;
        /// <summary>
        /// FillState passes the negation of this flag to GetItem, so true asks the manager for its
        /// real value rather than the transitional one.
        /// </summary>
        [YuzuMember]
        [TangerineStaticProperty]
        [TangerineTooltip(
@"Если true, то будет использоваться реальное состояние,
без учета каких-либо транзитных переходов значений

If true, then the real state will be used,
without taking into account any transitory transitions of values")]
        public bool UseRealValue
        {
            get => useRealValue;
            [Obsolete("Yuzu Only")]
            set
            {
                useRealValue = value;
            }
        }
        /// <summary>
        /// OnCleanState releases this subscription and nulls it, so calling it twice does nothing.
        /// </summary>
        ISubscription safeEventSubscription;

        /// <summary>
        /// Each reference setter copies the deserialized data into the readonly helper built in the
        /// constructor, so the helper instance and its owner link stay the same.
        /// </summary>
        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<Widget> BuyOnClickReference { get => buyOnClickReferenceHelper; set => buyOnClickReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<Widget> buyOnClickReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<Widget> ShowOnClickReference { get => showOnClickReference; set => showOnClickReference.SyncSetWith(value); }
        readonly LimeReferenceHelper<Widget> showOnClickReference;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<ITextAcceptor> ErrorMessageReference { get => errorMessageReferenceHelper; set => errorMessageReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<ITextAcceptor> errorMessageReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<ITextAcceptor> PriceReference { get => priceReferenceHelper; set => priceReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<ITextAcceptor> priceReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<INumberAcceptor> ProgressReference { get => progressReferenceHelper; set => progressReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<INumberAcceptor> progressReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<INumberAcceptor> PurchasableSinceScoreReference { get => purchasableSinceScoreReferenceHelper; set => purchasableSinceScoreReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<INumberAcceptor> purchasableSinceScoreReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<INumberAcceptor> MaxScoreReference { get => maxScoreReferenceHelper; set => maxScoreReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<INumberAcceptor> maxScoreReferenceHelper;

        [YuzuMember]
        [Obsolete("Yuzu Only")]
        public LimeReferenceHelper<IRewardComponent> RewardReference { get => rewardReferenceHelper; set => rewardReferenceHelper.SyncSetWith(value); }
        readonly LimeReferenceHelper<IRewardComponent> rewardReferenceHelper;

        public SafeEventComponent()
        {
            // Default targets are node names resolved relative to this component.
            buyOnClickReferenceHelper = new LimeReferenceHelper<Widget>(this, "SafeEventBuyButton", ReferenceTargetPathTypeEnum.Relative);
            showOnClickReference = new LimeReferenceHelper<Widget>(this, "SafeEventShowButton", ReferenceTargetPathTypeEnum.Relative);
            errorMessageReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "ErrorMessageText", ReferenceTargetPathTypeEnum.Relative, false, true, "");
            // The price target has the same name as the buy button, so by default the buy button
            // itself receives the price text.
            priceReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "SafeEventBuyButton", ReferenceTargetPathTypeEnum.Relative, false, true, "");
            progressReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Progress", ReferenceTargetPathTypeEnum.Relative, false, true, "");
            purchasableSinceScoreReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "PurchasableSinceScoreText", ReferenceTargetPathTypeEnum.Relative, false, true, "");
            maxScoreReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "MaxScoreText", ReferenceTargetPathTypeEnum.Relative, false, true, "");
            // With no path and the Descendants mode, every IRewardComponent below the owner is
            // collected.
            rewardReferenceHelper = new LimeReferenceHelper<IRewardComponent>(this, null, ReferenceTargetPathTypeEnum.Descendants, false, true);

            // Runs after every helper is assigned, so the partial part can rely on them.
            CtorPartial();
        }
        /// <summary>
        /// Locks every reference property against external edits and leaves other property names
        /// unlocked.
        /// </summary>
        bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal) =>
             isExternal &&
             propertyName switch
             {
                 nameof(BuyOnClickReference) => true,
                 nameof(ShowOnClickReference) => true,
                 nameof(ErrorMessageReference) => true,
                 nameof(PriceReference) => true,
                 nameof(ProgressReference) => true,
                 nameof(PurchasableSinceScoreReference) => true,
                 nameof(MaxScoreReference) => true,
                 nameof(RewardReference) => true,
                 _ => false,
             };

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // A null owner compares unequal to true, so detaching the component stops the fill
            // helper.
            if (Owner?.IsInGame() == true)
            {
                fillStateHelper.Start();
            }
            else
            {
                fillStateHelper.Stop();
            }
        }

        /// <summary>
        /// Returns before touching any widget when the manager has no item. Otherwise it writes
        /// each field into every acceptor its helper enumerates.
        /// </summary>
        void FillState(bool animated)
        {
            // GetItem receives true unless UseRealValue is set.
            var item = SafeEventManager.Instance.GetItem(!UseRealValue);
            if (item == null) return;
            foreach (var reward in rewardReferenceHelper.EnumerateReferencedInstances())
            {
                reward.ProvideType(item.RewardType);
            }
            foreach (var messageAcceptor in errorMessageReferenceHelper.EnumerateReferencedInstances())
            {
                // A null error message is written as an empty string, so the previous error text
                // is cleared.
                messageAcceptor.Text = item.ErrorMessage ?? "";
            }

            // The price is written only when the store knows the item's StoreId; otherwise the
            // price text keeps its old value.
            var storeItem = InAppPurchaseManager.Instance.GetItem(item.Description.StoreId);
            if (storeItem != null)
            {
                foreach (var priceAcceptor in priceReferenceHelper.EnumerateReferencedInstances())
                {
                    priceAcceptor.Text = storeItem.Type.HumanReadablePrice;
                }
            }

            foreach (var purchasableSinceScoreAcceptor in purchasableSinceScoreReferenceHelper.EnumerateReferencedInstances())
            {
                purchasableSinceScoreAcceptor.Number = item.Description.PurchasableSinceScoreCount;
            }
            foreach (var maxScoreAcceptor in maxScoreReferenceHelper.EnumerateReferencedInstances())
            {
                maxScoreAcceptor.Number = item.Description.MaxScoreCount;
            }
            // Float division avoids integer truncation, and the result is capped at 1. For
            // example, 30 of 120 gives 0.25, and 150 of 100 gives 1.5, capped to 1.
            var progress = Math.Min(1f, (float)item.ScoreCount / (float)item.Description.MaxScoreCount);
            foreach (var progressAcceptor in progressReferenceHelper.EnumerateReferencedInstances())
            {
                progressAcceptor.Number = progress;
            }
        }

        void OnCleanState()
        {
            safeEventSubscription?.Unsubscribe();
            safeEventSubscription = null;
        }

        void OnBuy()
        {
            SafeEventManager.Instance.Purchase();
        }
        void Show()
        {
            SafeEventManager.Instance.ShowInfo();
        }

        /// <summary>
        /// Subscribe and unsubscribe use the same method group, so -= removes exactly the handler
        /// added here.
        /// </summary>
        void SubscribeBuyButton(Widget button)
        {
            button.Clicked += OnBuy;
        }

        void UnsubscribeBuyButton(Widget button)
        {
            button.Clicked -= OnBuy;
        }

        void SubscribeShowButton(Widget button)
        {
            button.Clicked += Show;
        }

        void UnsubscribeShowButton(Widget button)
        {
            button.Clicked -= Show;
        }
    }
}
