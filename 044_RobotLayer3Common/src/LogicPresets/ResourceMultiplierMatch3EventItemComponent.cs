/*
 * Holds a multiplier value with a global position and, when filled, writes the number into
 * referenced number acceptors and the position into flyable-entity paths, as the start for one
 * group of acceptors and the end for another. The fill-state helper is started while the owner is
 * in game and stopped otherwise, and SetMultiplier stores the pair through it.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.FlyableEntity;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.LogicPresets {
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3ResourceMultiplier/")]
	[TangerineTooltip("Необходим для нацеливания и отображения эфекта увеличения мультипликатора.\n\n" +
	                  "Used for target and displaying the effect of increasing the multiplier.")]
	public partial class ResourceMultiplierMatch3EventItemComponent : CitronComponent<ResourceMultiplierMatch3EventItemComponent> {
		/// <summary>
		/// Null until SetMultiplier is first called; Item1 is the multiplier number and Item2 the
		/// global position used as the flight target.
		/// </summary>
		private (int, Vector2)? multiplierContainer;
		private FillStateHelper fillStateHelper;

		public void SetMultiplier((int, Vector2) container) {
			// The value goes through the fill-state helper rather than being assigned directly,
			// and both arguments are passed by ref as SetField takes them.
			fillStateHelper.SetField(ref multiplierContainer, ref container);
		}

		protected override void OnInGameOwnerChanged() {
			base.OnInGameOwnerChanged();
			
			// A null Owner counts as not in game, so detaching the component stops the helper.
			if (Owner?.IsInGame() == true) {
				fillStateHelper.Start();
			}
			else {
				fillStateHelper.Stop();
			}
		}

		private void OnFillState(bool animated) {
			// Before any SetMultiplier call nothing is written to the acceptors.
			if (multiplierContainer == null) {
				return;
			}

			foreach (var numberAcceptor in multiplierNumberReferenceHelper.EnumerateReferencedInstances()) {
				numberAcceptor.Number = multiplierContainer.Value.Item1;
			}
			
			// Start acceptors get a path that begins at the stored position with no end; the end
			// acceptors below get the reverse.
			foreach (var pathAcceptor in targetingPathStartReferenceHelper.EnumerateReferencedInstances()) {
				pathAcceptor.Value = new FlyableEntityPath(new GlobalPositionFlyableEntityTarget(multiplierContainer.Value.Item2), null);
			}
			
			foreach (var pathAcceptor in targetingPathEndReferenceHelper.EnumerateReferencedInstances()) {
				pathAcceptor.Value = new FlyableEntityPath(null, new GlobalPositionFlyableEntityTarget(multiplierContainer.Value.Item2));
			}
		}

		
		/// <summary>
		/// All three resolve references relative to this component and differ only in the property
		/// name and lookup mode set in the constructor.
		/// </summary>
		private readonly LimeReferenceHelper<INumberAcceptor> multiplierNumberReferenceHelper;
		private readonly LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> targetingPathStartReferenceHelper;
		private readonly LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> targetingPathEndReferenceHelper;
		
		public ResourceMultiplierMatch3EventItemComponent() {
			multiplierNumberReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(
					this,
					nameof(INumberAcceptor.Number),
					ReferenceTargetPathTypeEnum.Relative,
					false,
					true,
					string.Empty,
					null,
					null,
					null);
			
			targetingPathStartReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(
					this,
					"TargetingPath",
					ReferenceTargetPathTypeEnum.Relative,
					false,
					true,
					string.Empty,
					null,
					null,
					null);
			
			// Unlike the other two, this one searches descendants and passes an empty property
			// name.
			targetingPathEndReferenceHelper = new LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>>(
					this,
					"",
					ReferenceTargetPathTypeEnum.Descendants,
					false,
					true,
					string.Empty,
					null,
					null,
					null);
			
			// Runs after all three helpers are assigned, so it can already use them.
			CtorPartial();
		}

		/// <summary>
		/// Yuzu sets this by copying into the existing helper through SyncSetWith, so the readonly
		/// field keeps the same instance.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor, принимающий в себя значение мультипликатора.\n\n" +
		                  "Reference to INumberAcceptor, that accepts multiplier value.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> MultiplierNumberReference {
			get => multiplierNumberReferenceHelper;
			set => multiplierNumberReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на сущность, принимающую в себя в качестве старта позицию, на которую нацеливаться.\n\n" +
		                  "A reference to an entity that takes as a start a position to target.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> TargetingPathStartReference {
			get => targetingPathStartReferenceHelper;
			set => targetingPathStartReferenceHelper.SyncSetWith(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на сущность, принимающую в себя в качестве финиша позицию, на которую нацеливаться.\n\n" +
		                  "A reference to an entity that takes the position to target as a finish line.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<IObjectAcceptor<FlyableEntityPath>> TargetingPathEndReference {
			get => targetingPathEndReferenceHelper;
			set => targetingPathEndReferenceHelper.SyncSetWith(value);
		}
	}
}
