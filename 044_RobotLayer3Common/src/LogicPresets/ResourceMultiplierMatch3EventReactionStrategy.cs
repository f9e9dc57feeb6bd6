/*
 * A match-3 reaction strategy that keeps a running resource multiplier during a level. Event
 * callbacks record each damaged item with its damage reason, and fillStateHelper later runs
 * OnFillState, which reads the recorded batch, chooses Increase, Reset, Bonus or None, updates
 * Multiplier and clears the batch. Collected resources of "Affecting" kinds are boosted by the
 * current Multiplier, with extra resource flights and effects shown at the cells. OnStart must run
 * first, because it stores the environment that the fill step and the collection step both use.
 * Configuration flags are serialized, and strategies merge by OR-ing flags and taking the larger
 * amounts.
 */
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game;
using Match3.Game.Common.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Math = System.Math;

namespace Robot.Layer3.Common.LogicPresets
{
	public class ResourceMultiplierMatch3EventReactionStrategy : IMatch3EventReactionStrategy, IMergeableEntity
	{
		public readonly SubscriptionHelper Changed;
		private readonly FillStateHelper fillStateHelper;
		private IMatch3EventReactionStrategy.IEnvironment environment;
		/// <summary>
		/// Damages recorded since the last fill step, one entry per item; TryRegisterDamage adds to
		/// it and OnFillState consumes and clears it.
		/// </summary>
		private readonly List<(Item item, DamageReason damageReason)> accumulatedDamages;
		/// <summary>
		/// Number of converted leftover turns in the final cascade; each adds MagnificationAmount
		/// once at the next fill step, then the count returns to zero.
		/// </summary>
		private int accumulatedToIncreaseCount;
		private bool isLevelCompleted;
		private int magnificationAmount = 1;
		private int maxAdditionalFlyingResourcesByMultiplierPerCell = 10;
		/// <summary>
		/// Starts at 1; 1 means no boost, and Reset, level win or a non-affected final cascade
		/// return it there.
		/// </summary>
		public int Multiplier { get; private set; }
		[YuzuMember]
		public bool IsResource1Involving { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsResource2Involving { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsResource3Involving { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsResource1Affecting { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsResource2Affecting { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsResource3Affecting { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public int MagnificationAmount { get => magnificationAmount; [Obsolete("Yuzu Only")]set => magnificationAmount = value; }
		[YuzuMember]
		public bool IsBonusUsageResetsMultiplier { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsOnFinalCascadeAffected { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public int MaxAdditionalFlyingResourcesByMultiplierPerCell { get => maxAdditionalFlyingResourcesByMultiplierPerCell; [Obsolete("Yuzu Only")]set => maxAdditionalFlyingResourcesByMultiplierPerCell = value; }
		[YuzuMember]
		public bool IsOnBonusLaunchMultiplierShowing { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsMultiplierPerLeftTurnIncreasing { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsMultiplierOnDamageByBonusApplying { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsMultiplierOnDamageByPowerUpApplying { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsMultiplierOnDamageByMechanicsApplying { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public bool IsMultiplierOnDamageByReplacementApplying { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public string IncreasingResource1MultiplierEffectPath { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public string IncreasingResource2MultiplierEffectPath { get; [Obsolete("Yuzu Only")]set; }
		[YuzuMember]
		public string IncreasingResource3MultiplierEffectPath { get; [Obsolete("Yuzu Only")]set; }
		public ResourceMultiplierMatch3EventReactionStrategy()
		{
			fillStateHelper = new FillStateHelper(false, true, false, OnFillState);
			accumulatedDamages = new List<(Item item, DamageReason damageReason)>();
			Changed = new BasicSubscriptionHelper("ResourceMultiplierMatch3EventReactionStrategy");
			Multiplier = 1;
		}
		/// <summary>
		/// Runs after the batch of recorded damages is complete, so one decision is made per board
		/// change rather than one per item.
		/// </summary>
		private void OnFillState(bool animated)
		{
			if (isLevelCompleted)
			{
				Multiplier = 1;
				return;
			}
			// During the winning cascade the multiplier is dropped to 1 unless the final cascade
			// is configured to use it.
			if (environment.BoardState == Match3HostController.State.WonCascade && !IsOnFinalCascadeAffected)
			{
				Multiplier = 1;
				return;
			}
			DamageReason increasingDamageSource = null;
			// Pending leftover-turn increments alone are enough to force an increase even when no
			// damage was recorded.
			var nextState = accumulatedToIncreaseCount > 0 ? State.Increase : State.None;
			foreach (var (item, damageReason) in accumulatedDamages) {
				var isFromMatch = DamageReason.IsFromMatch(damageReason);
				var isFromAutoMatch = DamageReason.IsFromAutoMatch(damageReason);
				var isItemAcceptable = IsItemKindAcceptable(item.kind);
				// A player match on an "Involving" kind locks in Increase and remembers the
				// reason's parent, so bonus swipes triggered by that same match are not treated as
				// separate bonus use; a match on another kind resets unless a bonus was already
				// seen.
				if (isFromMatch && !isFromAutoMatch && nextState != State.Increase) {
					if (isItemAcceptable) {
						nextState = State.Increase;
						increasingDamageSource = damageReason?.Parent;
					} else if (nextState != State.Bonus) {
						nextState = State.Reset;
					}
				}
				if (isFromAutoMatch && isItemAcceptable) {
					nextState = State.Increase;
				}
				// A bonus swipe or tap counts as bonus use only if the state has not already
				// become Increase, because Increase is never downgraded within a batch.
				var isFromNonHostBonusSwipe = DamageReason.IsFromBonusSwipe(damageReason, true) && !DamageReason.Contains(damageReason, increasingDamageSource);
				if (nextState != State.Increase) {
					if (isFromNonHostBonusSwipe || DamageReason.IsFromTap(damageReason, true)) {
						nextState = State.Bonus;
					}
				}
			}

			var oldMutliplier = Multiplier;
			switch (nextState) {
				case State.Increase:
					var showData = new Dictionary<DamageReason, (List<IntVector2> matchCellPositions, ItemKind itemKind)>();
					foreach (var (item, damageReason) in accumulatedDamages) {
						if (!IsItemKindAcceptable(item.kind)) {
							continue;
						}
						if (!showData.ContainsKey(damageReason)) {
							showData.Add(damageReason, (new List<IntVector2>(), item.kind));
						}
						if (item.cell != null) {
							showData[damageReason].matchCellPositions.Add(item.cell.Coordinate);
						}
					}
					// Each distinct match reason raises the multiplier once, and the effect shows
					// the value before the raise. Example: Multiplier 1, MagnificationAmount 2,
					// two matches: the first shows nothing and gives 3, the second shows 3 and
					// gives 5.
					foreach (var damageReason in showData.Keys) {
						var showInfo = showData[damageReason];
						if (Multiplier > 1) {
							ShowResourceMultiplier(showInfo.itemKind, showInfo.matchCellPositions, Multiplier);
						}
						Multiplier += MagnificationAmount;
					}

					// Example: three converted turns with MagnificationAmount 2 add 6 on top of
					// any match increases.
					Multiplier += MagnificationAmount * Math.Max(0, accumulatedToIncreaseCount);
					break;
				case State.Reset:
					Multiplier = 1;
					break;
				case State.Bonus:
					if (IsBonusUsageResetsMultiplier) {
						Multiplier = 1;
					}
					break;
			}
			accumulatedToIncreaseCount = 0;
			accumulatedDamages.Clear();
			if (oldMutliplier != Multiplier) {
				// We shouldn't use fillStateHelper.ModelChanged because we need the notification
				// about the change as soon as we know about this change.
				Changed.Notify();
			}
		}

		private void ShowResourceMultiplier(ItemKind itemKind, IReadOnlyCollection<IntVector2> matchCellPositions, int multiplier)
		{
			var effectPath = GetIncreasingEffectPath(itemKind);
			// Nothing is shown for kinds that are not "Affecting" (empty path) or when no cell
			// positions are known.
			if (matchCellPositions.Count == 0 || string.IsNullOrEmpty(effectPath)) {
				return;
			}
			// The effect is placed at the average of the cell centres; cells at (0,0) and (10,20)
			// give (5,10).
			var effectPosition = matchCellPositions.Aggregate(Vector2.Zero, (Vector2 current, IntVector2 position) => current + environment.GetCellPositionInSpaceOf(Cyvinix.Core2.Common.GameSystem.Game.Root, position));
			effectPosition /= matchCellPositions.Count;
			// Runs once the asset has loaded, passing the multiplier and position to the effect's
			// component before adding it to the current activity.
			Action<Cyvinix.Core2.Common.ActivitiesSystem.Fragment> appendGainedMultiplier = (Cyvinix.Core2.Common.ActivitiesSystem.Fragment fragment) => {
				fragment.Components.Get<ResourceMultiplierMatch3EventItemComponent>()?.SetMultiplier((multiplier, effectPosition));
				Cyvinix.Core2.Common.ActivitiesSystem.ActivityManager.Instance.GetActivity().AddFragment(fragment, Cyvinix.Core2.Common.ActivitiesSystem.Activity.AddMode.Normal, Cyvinix.Core2.Common.ActivitiesSystem.Fragment.BehaviourType.Dependent);
			};
			Cyvinix.Core2.Common.Extensions.WidgetExtensions.LoadInGameAssetAsync(effectPath, appendGainedMultiplier, false, false, null, 0.2);
		}

		private void TryRegisterDamage(Item item, DamageReason damageReason)
		{
			if (item == null || damageReason == null) {
				return;
			}
			accumulatedDamages.Add((item, damageReason));
		}

		/// <summary>
		/// "Involving" kinds decide whether a match raises the multiplier, while IsItemKindAffected
		/// picks the kinds whose collected resources are multiplied.
		/// </summary>
		private bool IsItemKindAcceptable(ItemKind itemKind)
		{
			switch (itemKind) {
				case ItemKind.ItemMarble1:
					return IsResource1Involving;
				case ItemKind.ItemMarble2:
					return IsResource2Involving;
				case ItemKind.ItemMarble3:
					return IsResource3Involving;
				default:
					return false;
			}
		}

		private bool IsItemKindAffected(ItemKind itemKind)
		{
			switch (itemKind) {
				case ItemKind.ItemMarble1:
					return IsResource1Affecting;
				case ItemKind.ItemMarble2:
					return IsResource2Affecting;
				case ItemKind.ItemMarble3:
					return IsResource3Affecting;
				default:
					return false;
			}
		}

		/// <summary>
		/// Non-match damage gets the multiplier only for the source categories switched on by these
		/// flags.
		/// </summary>
		private bool IsDamageReasonAcceptable(DamageReason damageReason)
		{
			if (IsMultiplierOnDamageByBonusApplying && DamageReason.IsFromBonus(damageReason)) {
				return true;
			}
			if (IsMultiplierOnDamageByPowerUpApplying && DamageReason.IsFromPowerUp(damageReason)) {
				return true;
			}
			if (IsMultiplierOnDamageByMechanicsApplying && DamageReason.IsFromMechanic(damageReason)) {
				return true;
			}
			if (IsMultiplierOnDamageByReplacementApplying && DamageReason.IsFromReplaceItemKind(damageReason)) {
				return true;
			}
			return false;
		}

		private string GetIncreasingEffectPath(ItemKind itemKind)
		{
			if (!IsItemKindAffected(itemKind)) {
				return string.Empty;
			}
			switch (itemKind) {
				case ItemKind.ItemMarble1:
					return IncreasingResource1MultiplierEffectPath;
				case ItemKind.ItemMarble2:
					return IncreasingResource2MultiplierEffectPath;
				case ItemKind.ItemMarble3:
					return IncreasingResource3MultiplierEffectPath;
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Picks the effect kind used for a bonus launch, checking resources 1, 2 and 3 in that
		/// order; it returns None if none of them is affected.
		/// </summary>
		private ItemKind GetFirstAffectedItemKind()
		{
			if (IsResource1Affecting) {
				return ItemKind.ItemMarble1;
			}
			if (IsResource2Affecting) {
				return ItemKind.ItemMarble2;
			}
			if (IsResource3Affecting) {
				return ItemKind.ItemMarble3;
			}
			return ItemKind.None;
		}
		IMatch3EventReactionStrategy IMatch3EventReactionStrategy.BuildForUsage()
		{
			return Cloner.Clone(this);
		}

		/// <summary>
		/// Resets all per-level state, because the same instance is reused across levels after
		/// BuildForUsage.
		/// </summary>
		void IMatch3EventReactionStrategy.OnStart(IMatch3EventReactionStrategy.IEnvironment environment)
		{
			this.environment = environment;
			isLevelCompleted = false;
			Multiplier = 1;
			accumulatedToIncreaseCount = 0;
			accumulatedDamages.Clear();
			fillStateHelper.Start(null);
		}

		void IMatch3EventReactionStrategy.OnBoardResourceCollected(Item item, DamageReason damageReason, Func<int, bool> startFlyResourceAction)
		{
			var isFromAutoMatch = DamageReason.IsFromAutoMatch(damageReason);
			var isFromMatch = DamageReason.IsFromMatch(damageReason);
			TryRegisterDamage(item, damageReason);
			// Example: Multiplier 4 with an affected kind collected by a match gives multiplier 4,
			// so the resource grows by 3 more; an unaccepted source or kind gives 1, adding
			// nothing.
			var multiplier = (isFromMatch || IsDamageReasonAcceptable(damageReason)) && IsItemKindAffected(item.kind) ? Multiplier : 1;
			var goalType = BoardGoal.GetGoalType(item.kind);
			if (GoalTypeGroups.Resources.Contains(goalType)) {
				environment.IncreaseResource(item.kind, multiplier - 1);
			}
			var isResourceMultiplierShowingNeeded = !IsOnBonusLaunchMultiplierShowing || !DamageReason.IsFromBonus(damageReason);
			// Match-driven boosts are already shown per match in OnFillState, so only other
			// sources show here, and bonus damage is skipped when the bonus launch already showed
			// it.
			if (!isFromMatch && !isFromAutoMatch && IsItemKindAffected(item.kind) && multiplier > 1 && isResourceMultiplierShowingNeeded) {
				ShowResourceMultiplier(item.kind, new IntVector2[] { item.cell.Position }, multiplier);
			}
			if (IsItemKindAffected(item.kind)) {
				// The number of extra flights is MaxAdditionalFlyingResourcesByMultiplierPerCell
				// bounded to 0..multiplier−1; with multiplier 4 and the default 10 that gives 3
				// flights, indexed 1 to 3.
				var additionalFlyingResourcesCount = NumericExtensions.Clamp(MaxAdditionalFlyingResourcesByMultiplierPerCell, 0, multiplier - 1);
				for (int i = 0; i < additionalFlyingResourcesCount; i++) {
					startFlyResourceAction.Invoke(1 + i);
				}
			}
		}

		void IMatch3EventReactionStrategy.OnBoardBonusFired(Item item, DamageReason damageReason)
		{
			// Flash damage is not recorded, so it never changes the state chosen at the next fill
			// step.
			if (!DamageReason.IsFromFlash(damageReason)) {
				TryRegisterDamage(item, damageReason);
			}

			if (!IsOnBonusLaunchMultiplierShowing || Multiplier <= 1) {
				return;
			}
			var multiplier = Multiplier;
			ShowResourceMultiplier(GetFirstAffectedItemKind(), new IntVector2[] { item.cell.Position }, multiplier);
		}

		void IMatch3EventReactionStrategy.OnLevelCompleted(object sender, LevelCompleteArgs e)
		{
			if (!e.IsWon) {
				return;
			}

			// A lost level leaves the multiplier as it is; a won level makes the next fill step
			// set it to 1.
			isLevelCompleted = true;
			fillStateHelper.ModelChanged();
		}

		void IMatch3EventReactionStrategy.OnUpdating()
		{
			fillStateHelper.ModelChanged();
		}

		void IMatch3EventReactionStrategy.OnFinalCascadeStarted()
		{
			// Here the multiplier is set to 1 immediately and a fill step is also requested.
			if (!IsOnFinalCascadeAffected) {
				Multiplier = 1;
				fillStateHelper.ModelChanged();
			}
		}

		void IMatch3EventReactionStrategy.OnFinalCascadeTurnConverted()
		{
			if (!IsMultiplierPerLeftTurnIncreasing || !IsOnFinalCascadeAffected) {
				return;
			}
			// Counted only when the final cascade keeps the multiplier and per-turn increases are
			// enabled.
			accumulatedToIncreaseCount++;
			fillStateHelper.ModelChanged();
		}

		void IMergeableEntity.MergeWith(IMergeableEntity entity)
		{
			// Merging with any other strategy type is a no-op.
			if (!(entity is ResourceMultiplierMatch3EventReactionStrategy other)) {
				return;
			}

			// Flags combine with OR and amounts take the maximum; the Affecting flags and effect
			// paths keep this instance's values.
			IsResource1Involving |= other.IsResource1Involving;
			IsResource2Involving |= other.IsResource2Involving;
			IsResource3Involving |= other.IsResource3Involving;
			MagnificationAmount = Math.Max(MagnificationAmount, other.MagnificationAmount);
			IsBonusUsageResetsMultiplier |= other.IsBonusUsageResetsMultiplier;
			IsOnFinalCascadeAffected |= other.IsOnFinalCascadeAffected;
			MaxAdditionalFlyingResourcesByMultiplierPerCell = Math.Max(MaxAdditionalFlyingResourcesByMultiplierPerCell, other.MaxAdditionalFlyingResourcesByMultiplierPerCell);
			IsOnBonusLaunchMultiplierShowing |= other.IsOnBonusLaunchMultiplierShowing;
			IsMultiplierPerLeftTurnIncreasing |= other.IsMultiplierPerLeftTurnIncreasing;
			IsMultiplierOnDamageByBonusApplying |= other.IsMultiplierOnDamageByBonusApplying;
			IsMultiplierOnDamageByPowerUpApplying |= other.IsMultiplierOnDamageByPowerUpApplying;
			IsMultiplierOnDamageByMechanicsApplying |= other.IsMultiplierOnDamageByMechanicsApplying;
			IsMultiplierOnDamageByReplacementApplying |= other.IsMultiplierOnDamageByReplacementApplying;
		}

		/// <summary>
		/// Outcomes of one fill step: None leaves Multiplier unchanged, Increase raises it, Reset
		/// sets it to 1, and Bonus sets it to 1 only when bonus use resets it.
		/// </summary>
		private enum State
		{
			None,
			Increase,
			Reset,
			Bonus,
		}
	}
}
