/*
 * Plays a chosen marker of a chosen animation on the owner node whenever something calls
 * ITriggerAcceptor.Perform, such as a TriggerOnMarkerMember whose marker was passed. The animation
 * id and marker id are both kept inside a SelectAnimationsHelper rather than in fields of their
 * own. That helper gets the owner at construction and again on every owner change, so its lookups
 * follow the current node. Id, InvocationMode and StartMode are plain serialized values, and the
 * two modes are handed to the helper when the trigger runs. Through IPropertyLocker, editor code
 * can lock the two selection properties against external edits.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Animation = Lime.Animation;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// [Art]
	/// Запускает анимацию по триггеру, реализует ITriggerAcceptor,
	/// чтобы принимать сигнал, например, от TriggerOnMarkerComponent
	/// Starts animation on trigger, implements ITriggerAcceptor to receive signal,
	/// for example, from TriggerOnMarkerComponent
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Triggering/")]
	[TangerineTooltip("[Art]\nЗапускает анимацию по триггеру, реализует ITriggerAcceptor," +
	                  "\nчтобы принимать сигнал, например, от TriggerOnMarkerComponent" +
	                  "\nStarts animation on trigger, implements ITriggerAcceptor to receive signal," +
	                  "\nfor example, from TriggerOnMarkerComponent")]
	public class AnimateOnTriggerComponent : CitronComponent<AnimateOnTriggerComponent>, IReferencableComponent,
		ITriggerAcceptor, IPropertyLocker
	{
		/// <summary>
		/// Holds the selected animation id and one marker id per Markers key; OnTriggerAnimationId
		/// and OnTriggerMarkerId read and write straight through it.
		/// </summary>
		private readonly SelectAnimationsHelper<Markers> selectAnimationsHelper;
		private string id;
		private Extensions.AnimationExtensions.TriggersInvocationMode invocationMode;
		private Extensions.AnimationExtensions.StartMode startMode;

		/// <summary>
		/// Идентификатор для LimeReference
		/// Identifier for LimeReference
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Идентификатор для LimeReference" +
			"\nIdentifier for LimeReference")]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")]
			set => id = value;
		}

		/// <summary>
		/// В какой анимации запускать маркер, когда сработает триггер
		/// In which animation to fire the marker when the trigger fires
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"В какой анимации запускать маркер, когда сработает триггер" +
			"\nIn which animation to fire the marker when the trigger fires")]
		public string OnTriggerAnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// Какой маркер запускать в выбранной анимации, когда сработает триггер
		/// Which marker to fire in the selected animation when the trigger fires
		/// </summary>
		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Какой маркер запускать в выбранной анимации," +
			" когда сработает триггер" +
			"\nWhich marker to fire in the selected animation" +
			" when the trigger fires")]
		public string OnTriggerMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(Markers.OnTrigger);
			[Obsolete("Yuzu Only")]
			set => selectAnimationsHelper.SetMarkerId(Markers.OnTrigger, value);
		}

		/// <summary>
		/// Passed unchanged to TryRunAnimation when the trigger fires.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public Extensions.AnimationExtensions.TriggersInvocationMode InvocationMode
		{
			get => invocationMode;
			[Obsolete("Yuzu Only")]
			set => invocationMode = value;
		}

		/// <summary>
		/// Passed unchanged to TryRunAnimation when the trigger fires.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		public Extensions.AnimationExtensions.StartMode StartMode
		{
			get => startMode;
			[Obsolete("Yuzu Only")]
			set => startMode = value;
		}

		public AnimateOnTriggerComponent()
		{
			// Registers the single Markers.OnTrigger slot paired with "Start"; OnOwnerChanged
			// gives the helper the owner again later, so it does not rely on the Owner value seen
			// here.
			selectAnimationsHelper = new SelectAnimationsHelper<Markers>(
				Owner, "OnTrigger",
				(Markers.OnTrigger, "Start")
			);
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListAnimationIds()
		{
			return selectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<ValueTuple<string, object>> TangerineListMarkerIds()
		{
			return selectAnimationsHelper.TangerineListMarkerIds(false);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			// Without this forwarding the helper would keep listing and running animations of the
			// previous node.
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}

		/// <summary>
		/// Returns true only for external edits of the animation and marker selection; Id,
		/// InvocationMode and StartMode stay editable, and every non-external edit is allowed.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			if (!isExternal)
				return false;

			switch (propertyName)
			{
				case nameof(OnTriggerAnimationId):
				case nameof(OnTriggerMarkerId):
					return true;
				default:
					return false;
			}
		}
		void ITriggerAcceptor.Perform()
		{
			// The result of TryRunAnimation is discarded, so a trigger whose marker cannot be run
			// leaves no trace here; the float and double arguments are fixed at zero.
			selectAnimationsHelper.TryRunAnimation(Markers.OnTrigger, StartMode, 0f, InvocationMode, 0d);
		}

		/// <summary>
		/// Keys the helper's marker slots; this component has exactly one slot.
		/// </summary>
		private enum Markers
		{
			OnTrigger
		}
	}
}
