/*
 * Keeps a chosen animation of the owner node rewound for as long as a set of availability
 * conditions holds. A fill-state helper is started on build and when the owner enters the game,
 * and stopped when it leaves; it is given three callbacks. OnStart subscribes to the conditions,
 * FillState caches the result of the subscription's check in a flag, and OnClean unsubscribes.
 * Update reads that flag every frame and calls Rewind on any matching animation that is running.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components {
	public class ConditionalAnimation : CitronedMultiComponentMember {
		/// <summary>
		/// Owns the lifecycle that calls FillState, OnStart and OnClean; it is started and stopped
		/// from OnBuilt and OnOwnerChangedPartial.
		/// </summary>
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(null, true, null, new[] { "" });

		private Conditions.IConditionsSubscription subscription;
		/// <summary>
		/// Last result of subscription.Check(), written only by FillState and read by Update; it
		/// stays false until FillState first runs.
		/// </summary>
		private bool check;
		
		public ConditionalAnimation() {
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false, FillState, OnStart, OnClean);
		}

		public override void Update(float delta) {
			var node = GetNodeOwner();
			// Nothing is rewound outside the game or while the component is disabled, even if the
			// conditions hold.
			if (!node.IsInGame() || !Enabled) {
				return;
			}
			foreach (var animation in node.Animations) {
				// All three tests must pass, so a matching animation that is not running is left
				// alone, and nothing is rewound while the conditions are unmet.
				if (animation.Id == selectAnimationsHelper.AnimationId && animation.IsRunning && check) {
					animation.Rewind(1f);
				}
			}
		}
		
		private void OnStart() {
			// The helper's ModelChangedForSubscription is passed as the change callback, so
			// condition changes are reported back to the helper.
			AvailabilityConditions.Subscribe(out subscription, fillStateHelper.ModelChangedForSubscription, null);
		}

		private void FillState(bool animated) {
			// The animated flag is ignored; this needs the subscription made in OnStart, since
			// subscription is null before that.
			check = subscription.Check();
		}
		
		private void OnClean() {
			// The null check lets cleaning run safely when OnStart never subscribed.
			subscription?.Unsubscribe();
		}
		
		public override void OnBuilt() {
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}
		
		private bool enabled = true;
		[YuzuMember]
		[TangerineTooltip("Включает и отключает компонент.\nEnables and disables the component.")] public bool Enabled { get => enabled; [System.Obsolete("Yuzu Only")] set => enabled = value; }
		
		[YuzuMember]
		[TangerineDropDownListPropertyEditor("TangerineListAnimationIds")]
		[TangerineTooltip("Id анимации, в которой нужно перемотать включить перемотку\nId of the animation in which you want to rewind and rewind.")] 
		public string AnimationId { get => selectAnimationsHelper.DisplayAnimationId; 
			[System.Obsolete("Yuzu Only")] set => selectAnimationsHelper.DisplayAnimationId = value;}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Id анимации, в которой нужно перемотать включить перемотку\nId of the animation in which you want to rewind and rewind.")] 
		public Conditions.AvailabilityConditions AvailabilityConditions { get => availabilityConditions; [System.Obsolete("Yuzu Only")] set => availabilityConditions = value; }
		

		public System.Collections.Generic.IEnumerable<(string, object)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();
		protected override void OnOwnerChanged() {
			base.OnOwnerChanged();
			var currentNodeOwner = GetNodeOwner();
			// Re-points the animation helper at the new owner so AnimationId and its drop-down
			// resolve against that node's animations.
			selectAnimationsHelper.OnOwnerChanged(currentNodeOwner);
			OnOwnerChangedPartial();
		}
		
		private void OnOwnerChangedPartial() {
			var currentNodeOwner = GetNodeOwner();
			// A null owner counts as not in game and stops the helper.
			if ((currentNodeOwner != null) && currentNodeOwner.IsInGame()) {
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			} else {
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);	
			}
		}
		
		private Conditions.AvailabilityConditions availabilityConditions = new Conditions.AvailabilityConditions();
	}
}
