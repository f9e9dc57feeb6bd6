/*
 * Subscribes to every marker with the selected id in the selected animation of the owner node.
 * When any such marker's CustomAction fires, it calls Perform on each ITriggerAcceptor that
 * TriggerTarget resolves to. FillState builds the subscriptions and CleanState removes them, and
 * both are driven by a FillStateHelper. That helper is started or stopped per Condition: on build,
 * on owner change and on in-game owner change. External editor edits to the three selection
 * properties are locked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Animation = Lime.Animation;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions;

namespace Cyvinix.Core1.Common.Components
{
	/// <inheritdoc />
	public class TriggerOnMarkerMember : CitronedMultiComponentMember, IPropertyLocker
	{
		private FillStateHelper<Condition> fillStateHelper;
		/// <summary>
		/// Records exactly the markers given StartTrigger, so CleanState can unsubscribe them even
		/// after the marker id or animation changes.
		/// </summary>
		private readonly List<Marker> markersForSubscription = new();
		private readonly LimeReferenceHelper<ITriggerAcceptor> triggerTargetReferenceHelper;
		private readonly SelectAnimationsHelper<Markers> triggerSelectAnimationsHelper;

		public TriggerOnMarkerMember()
		{
			triggerTargetReferenceHelper = new LimeReferenceHelper<ITriggerAcceptor>(this, nameof(TriggerTarget),
				ReferenceTargetPathTypeEnum.Indexed);
			// Created without an owner; OnOwnerChanged supplies the node once the member has one.
			triggerSelectAnimationsHelper = new SelectAnimationsHelper<Markers>(null, "Trigger",
				(Markers.Marker, "Trigger"));
			CtorPartial();
		}

		private void CleanState()
		{
			foreach (var markerForSubscription in markersForSubscription)
			{
				if (markerForSubscription.CustomAction != null)
					markerForSubscription.CustomAction -= StartTrigger;
			}

			markersForSubscription.Clear();
		}

		private void FillState(bool animated)
		{
			// Cleaning first means repeated FillState calls never subscribe a marker twice, which
			// would fire the trigger twice per pass.
			CleanState();
			var markerId = triggerSelectAnimationsHelper.GetMarkerId(Markers.Marker);

			// Returns with no subscriptions left when the animation id is not found on the owner
			// or no marker id is set.
			if (!GetNodeOwner().Animations.TryFind(triggerSelectAnimationsHelper.AnimationId, out Animation animation)
			    || string.IsNullOrEmpty(markerId))
				return;

			// Every marker sharing the id is subscribed; an animation with two markers named
			// "Trigger" fires the targets once at each.
			foreach (var marker in animation.Markers.Where(marker => marker.Id == markerId))
			{
				marker.CustomAction += StartTrigger;
				markersForSubscription.Add(marker);
			}
		}

		private void StartTrigger()
		{
			// With no resolved references the marker passes without effect.
			foreach (var triggerAcceptor in triggerTargetReferenceHelper.EnumerateReferencedInstances())
				triggerAcceptor.Perform();
		}

		/// <summary>
		/// Lime-ссылка на реализацию ITriggerAcceptor, которая получит сигнал,
		/// когда сработает маркер, который порождает триггер.
		/// Например, AnimateOnTriggerComponent.
		/// Lime reference to the ITriggerAcceptor implementation that will receive
		/// a signal when the marker that spawns the trigger fires.
		/// For example AnimateOnTriggerComponent.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip(
			"Lime-ссылка на реализацию ITriggerAcceptor, которая получит сигнал,\n" +
			"когда сработает маркер, который порождает триггер.\n" +
			"Например, AnimateOnTriggerComponent.\n" +
			"Lime reference to the ITriggerAcceptor implementation that will receive\n" +
			"a signal when the marker that spawns the trigger fires.\n" +
			"For example AnimateOnTriggerComponent.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<ITriggerAcceptor> TriggerTarget
		{
			get => triggerTargetReferenceHelper;
			// Goes through SyncSetWith on the existing readonly helper instead of replacing it, so
			// the instance built in the constructor is kept.
			set => triggerTargetReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// На какой анимации расположен маркер, на котором сработает триггер
		/// Which animation is the marker on which the trigger will fire
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineTooltip(
			"На какой анимации расположен маркер, на котором сработает триггер\n" +
			"Which animation is the marker on which the trigger will fire")]
		[Obsolete("Yuzu Only")]
		public string TriggerAnimationId
		{
			get => triggerSelectAnimationsHelper.DisplayAnimationId;
			set => triggerSelectAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// На каком маркере в выбранной анимации сработает триггер
		/// Which marker in the selected animation will trigger
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip("На каком маркере в выбранной анимации сработает триггер\n" +
		                  "Which marker in the selected animation will trigger")]
		public string TriggerMarkerId
		{
			get => triggerSelectAnimationsHelper.GetMarkerId(Markers.Marker);
			[Obsolete("Yuzu Only")]
			set => triggerSelectAnimationsHelper.SetMarkerId(Markers.Marker, value);
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListAnimationIds()
		{
			return triggerSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListMarkerIds()
		{
			return triggerSelectAnimationsHelper.TangerineListMarkerIds(false);
		}

		/// <inheritdoc />
		public override void OnBuilt()
		{
			base.OnBuilt();
			OnBuiltPartial();
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			triggerSelectAnimationsHelper.OnOwnerChanged(GetNodeOwner());
		    OnOwnerChangedPartial();
		}

		/// <summary>
		/// Locks the target reference, animation and marker for external edits only; every
		/// non-external edit is allowed.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
				return false;

			switch (propertyName)
			{
				case nameof(TriggerTarget):
				case nameof(TriggerAnimationId):
				case nameof(TriggerMarkerId):
					return true;
				default:
					return false;
			}
		}

		private enum Markers
		{
			Marker
		}

		private void CtorPartial()
		{
			// FillState and CleanState are handed over as the helper's callbacks; the helper
			// decides from the Condition flags when to call them.
			fillStateHelper = new FillStateHelper<Condition>(
				true,
				false,
				FillState,
				null,
				CleanState
			);
			triggerTargetReferenceHelper.Resetup(null, null, null);
		}

		private void OnBuiltPartial()
		{
			base.OnBuilt();
			// Marks the build condition as met.
			fillStateHelper.Start(Condition.OnBuilt);
		}

		private void OnOwnerChangedPartial()
		{
            var owner = GetNodeOwner();
            // The in-game condition needs both an owner and a positive in-game check; with no
            // owner, both conditions are stopped.
            if (owner != null && IsInGamePattern.IsInGame(owner, false))
            {
                fillStateHelper.Start(Condition.OnInGameOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(Condition.OnInGameOwnerChanged);
            }

            if (owner != null)
            {
                fillStateHelper.Start(Condition.OnOwnerChanged);
            }
            else
            {
                fillStateHelper.Stop(Condition.OnOwnerChanged);
            }
		}

		/// <summary>
		/// One flag per lifecycle source that FillStateHelper tracks.
		/// </summary>
		private enum Condition
		{
			OnInGameOwnerChanged,
			OnOwnerChanged,
			OnBuilt
		}
	}
}
