/*
 * Serialized, editor-facing settings of the number-change component: an enable flag, the animation
 * and marker ids, the start mode, the delta acceptor reference and the batch provider. The
 * animation and marker ids are not stored here but read from and written to
 * selectAnimationsHelper. The constructor builds the marker helper and the acceptor reference,
 * then calls CtorPartial, which relies on both. The two list methods supply the editor dropdowns
 * named in the attributes.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public partial class AnimateOnNumberChangeComponent
	{
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public bool Enabled
		{
			get => enabled;
			// OnFillState returns early while this is false, so numbers arriving then are neither
			// animated nor re-based into savedNumber.
			set => SetAnimatedField(ref enabled, value);
		}

		private bool enabled = true;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Id анимации, в которой запускаются маркеры.\n\nId of the animation, runs markerks.")]
		public string ChangeAnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			// The helper's result is discarded, so only the getter shows which id actually took
			// effect.
			set => selectAnimationsHelper.TryChangeDisplayAnimationId(value);
		}
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер, запускаемый в случае, если пришедшее число больше предыдущего.\n\nMarker runned if the received number is greater than the previous one.")]
		public string IncreaseMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(ChangeTypeEnum.Increase);
			// Marker ids are keyed by ChangeTypeEnum, which matches the targetMarker that
			// OnFillState picks from the sign of the delta.
			set => selectAnimationsHelper.SetMarkerId(ChangeTypeEnum.Increase, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Маркер, запускаемый в случае, если пришедшее число меньше предыдущего.\n\nMarker runned if the received number is lesser than the previous one.")]
		public string DecreaseMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(ChangeTypeEnum.Decrease);
			set => selectAnimationsHelper.SetMarkerId(ChangeTypeEnum.Decrease, value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Метод запуска:\n" +
		                  "Always – всегда;\nIgnoreSameRunning – игнорировать такой же запущенный маркер;\n" +
		                  "IgnoreAnyRunning – игнорировать любой запущенный маркер;\n" +
		                  "Pending – ожидать завершения анимации, затем отрабатывать логику изменения." +
		                  "\n\nStart method:\n" +
		                  "Always – always;\n" +
		                  "IgnoreSameRunning – ignore the same launched marker;\n" +
		                  "IgnoreAnyRunning – ignore any running marker;\n" +
		                  "Pending – wait for the animation to complete, then work out the logic for the change.")]
		public StartModeEnum StartMode
		{
			[Obsolete("Yuzu Only")]
			set => startMode = value;
			// When it is never set, this reads Always, the first enum member.
			get => startMode;
		}

		private StartModeEnum startMode;

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip(
			"Lime-ссылка на INumberAcceptor, в который передается величина изменения числа.\n\n" +
			"Lime-reference to INumberAcceptor, to which the value of the number change is passed.")]
		public LimeReferenceHelper<INumberAcceptor> DeltaAcceptorReference
		{
			get => deltaAcceptorReferenceHelper;
			// The readonly helper instance is kept and the incoming value is synced into it, so
			// the wiring done in CtorPartial stays attached.
			set => deltaAcceptorReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Задает источник номера батча. Чаще всего - это номер текущего кадра игры.\n" +
			"Требуется для того, чтобы анимация не прыгала, если во время одного кадра\n" +
			"произошло несколько изменений состояний подряд. Тогда система постарается\n" +
			"сделать так, чтобы в итоге запустилась анимация только для самого\n" +
			"последнего состояния.\n\n" +
			"Specifies the source of the batch number. Most often, this is the number\n" +
			"of the current game frame. It is required so that the animation does not\n" +
			"jump if several state changes occur in a row during one frame. Then the\n" +
			"system will try to make sure that, as a result, the animation starts only\n" +
			"for the most recent state.")]
		public IBatchProvider BatchProvider
		{
			get => batchProvider;
			[Obsolete("Yuzu Only")]
			set => batchProvider = value;
		}

		/// <summary>
		/// When this is null, OnFillState skips batch grouping and measures each change from the
		/// last handled number.
		/// </summary>
		private IBatchProvider batchProvider;

		public AnimateOnNumberChangeComponent()
		{
			// Registers one marker slot for each ChangeTypeEnum member, named after that member.
			selectAnimationsHelper = new SelectAnimationsHelper<ChangeTypeEnum>(
				null,
				"NumberChanged",
				(ChangeTypeEnum.Increase, nameof(ChangeTypeEnum.Increase)),
				(ChangeTypeEnum.Decrease, nameof(ChangeTypeEnum.Decrease)));
			// Must be built before CtorPartial, which calls Resetup on this field and creates
			// fillStateHelper; calling it earlier would dereference a null field.
			deltaAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "DeltaAcceptor", ReferenceTargetPathTypeEnum.Relative, false, true, string.Empty);
			CtorPartial();
		}


		public System.Collections.Generic.IEnumerable<(string, object)> TangerineListAnimationIds()
		{
			return selectAnimationsHelper.TangerineListAnimationIds();
		}
		
		public System.Collections.Generic.IEnumerable<(string, object)> TangerineListMarkerIds()
		{
			return selectAnimationsHelper.TangerineListMarkerIds();
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			// Passes the new owner on, so the helper works against the node that currently owns
			// the component.
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}
	}
}
