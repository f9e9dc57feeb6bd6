/*
 * Runs a Snapped or NotSnapped marker on a chosen animation, depending on whether a referenced
 * Target widget lies inside a referenced Border widget. OnFillState resolves both widgets, maps
 * the target's rectangle into the border's space and checks two of its corners. The
 * FillStateHelper that calls it is poked every pre-late update and whenever either reference
 * helper reports a change. It is started on OnBuilt and once the component has an owner, and
 * stopped when the owner is removed.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary> [Art]
	/// Запускает анимацию в зависимости от того, поместился ли Target в Border, где:
	///
	/// SnappedMarkerId – если поместился;
	///
	/// NotSnappedMarkerId – если не поместился.
	///
	///
	/// Runs an animation based on whether the Target is snapped into the Border, where:
	///
	/// SnappedMarkerId – Target is snapped;
	///
	/// NotSnappedMarkerId – Target is not snapped.</summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("Запускает анимацию в зависимости от того, поместился ли Target в Border, где:\nSnappedMarkerId – если поместился;\nNotSnappedMarkerId – если не поместился.\n\nRuns an animation based on whether the Target is snapped into the Border, where:\nSnappedMarkerId – Target is snapped;\nNotSnappedMarkerId – Target is not snapped.")]
	public class AnimateOnSnappingComponent : CitronComponent<AnimateOnSnappingComponent>
	{
		private enum SnappingAnimation
		{
			Snapped,
			NotSnapped,
		}
		
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		
		private readonly LimeReferenceHelper<Widget> targetWidgetReferenceHelper;
		private readonly LimeReferenceHelper<Widget> borderWidgetReferenceHelper;

		/// <summary>
		/// Maps each SnappingAnimation case to a marker id within the selected animation.
		/// </summary>
		private readonly SelectAnimationsHelper<SnappingAnimation> snappingSelectAnimationsHelper;

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnPreLateUpdate(float delta)
		{
			base.OnPreLateUpdate(delta);
			fillStateHelper.ModelChanged(default);
		}

		private void OnFillState(bool animated)
		{
			var targetWidget = targetWidgetReferenceHelper.GetFirstOrDefaultInstance();
			var borderWidget = borderWidgetReferenceHelper.GetFirstOrDefaultInstance();
			if (targetWidget == default || borderWidget == default) return;
			
			// In border space, the target's rectangle is spanned by the transformed origin and the
			// transformed far corner, so only those two points are tested. The border rectangle
			// runs from its own origin to its Size.
			var transition = targetWidget.CalcTransitionToSpaceOf(borderWidget);
			var targetRect = new Rectangle(Vector2.Zero * transition, targetWidget.Size * transition);
			var borderRect = new Rectangle(Vector2.Zero, borderWidget.Size);
			// When either rectangle equals Rectangle.Empty, no marker is run for this fill.
			if (targetRect == Rectangle.Empty || borderRect == Rectangle.Empty) return;

			// Example: a border of 100x100 and a 40x40 target placed at 70,10 give corners 70,10
			// and 110,50. The second corner lies outside, so NotSnapped runs.
			bool isTargetInBorder = borderRect.Contains(targetRect.A) && borderRect.Contains(targetRect.B);
			
			// No previous result is kept here, so each fill requests the marker again.
			snappingSelectAnimationsHelper.TryRunAnimation(isTargetInBorder ? SnappingAnimation.Snapped : SnappingAnimation.NotSnapped);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Виджет, который должен поместиться.\n\nWidget that should snap.")]
		public LimeReferenceHelper<Widget> TargetWidgetReference
		{
			get => targetWidgetReferenceHelper;
			set => targetWidgetReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Виджет, в который должен поместиться Target.\n\nWidget that the Target should snap into.")]
		public LimeReferenceHelper<Widget> BorderWidgetReferenceHelper
		{
			get => borderWidgetReferenceHelper;
			set => borderWidgetReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineTooltip("Анимация для запуска маркеров.\n\nAnimation for running markers.")]
		public string SnappingAnimationName
		{
			get => snappingSelectAnimationsHelper.DisplayAnimationId;
			set => snappingSelectAnimationsHelper.DisplayAnimationId = value;
		}
		
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineTooltip("Маркер, запускаемый в случае помещаемости.\n\nMarker run in case of snapping.")]
		public string SnappedMarkerId
		{
			get => snappingSelectAnimationsHelper.GetMarkerId(SnappingAnimation.Snapped);
			set => snappingSelectAnimationsHelper.SetMarkerId(SnappingAnimation.Snapped, value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineTooltip("Маркер, запускаемый в случае непомещаемости.\n\nMarker run in case of not snapping.")]
		public string NotSnappedMarkerId
		{
			get => snappingSelectAnimationsHelper.GetMarkerId(SnappingAnimation.NotSnapped);
			set => snappingSelectAnimationsHelper.SetMarkerId(SnappingAnimation.NotSnapped, value);
		}

		public AnimateOnSnappingComponent()
		{
			// Both references start under the names Target and Border with Indexed paths. Their
			// change callbacks are wired later in CtorPartial, once the fill helper exists.
			targetWidgetReferenceHelper = new (
				this,
				"Target",
				ReferenceTargetPathTypeEnum.Indexed,
				false,
				false,
				string.Empty
			);
			borderWidgetReferenceHelper = new (
				this,
				"Border",
				ReferenceTargetPathTypeEnum.Indexed,
				false,
				false,
				string.Empty
			);
			// Pairs Snapped with the marker name Include and NotSnapped with NotInclude, under the
			// name Snapping. No owner is passed here; OnOwnerChanged supplies it later.
			snappingSelectAnimationsHelper = new (
				default,
				"Snapping",
		(
			SnappingAnimation.Snapped, "Include"
		), ( 
			SnappingAnimation.NotSnapped, "NotInclude"
		));
			
			CtorPartial();
		}

		public IEnumerable<(string displayMarkerName, object markerId)> TangerineListAnimationIds()
		{
			return snappingSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string displayMarkerName, object markerId)> TangerineListMarkerIds()
		{
			return snappingSelectAnimationsHelper.TangerineListMarkerIds(false);
		}
		
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			snappingSelectAnimationsHelper.OnOwnerChanged(Owner);
			OnOwnerChangedPartial(oldOwner);
		}

		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
				false, 
				false, 
				OnFillState
			);
			
			// Must run after the fill helper is created, because its ModelChangedForSubscription
			// is handed to both reference helpers so that changes to either reference trigger a
			// fill.
			targetWidgetReferenceHelper.Resetup(default, default, fillStateHelper.ModelChangedForSubscription);
			borderWidgetReferenceHelper.Resetup(default, default, fillStateHelper.ModelChangedForSubscription);
		}

		void OnOwnerChangedPartial(Node oldOwner)
		{
			// The OnInGame key is started whenever an owner is present and stopped when the owner
			// is cleared, while OnBuilt starts the other key.
			if (Owner != null) fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			else fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
		}
	}
}
