/*
 * Feeds a pagination page's progress into its referenced INumberAcceptor instances and picks
 * between an Animated and a Static marker. The public FillState(double) stores the value in
 * fillStateHelper and starts the helper with State.OnFirstChanged if it has not started yet.
 * OnBuilt and entering the game start the helper with their own stages, and leaving the game stops
 * only OnInGame. The helper's callback, the private FillState(bool), writes the progress and runs
 * the chosen marker. The animation helper is re-pointed at the owner from both owner-change hooks.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;


namespace Cyvinix.Core1.Common.Pagination
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Pagination/")]
	[TangerineTooltip(
"PaginationPageComponent работает в паре с PaginationComponent, нужно вешать его на страницу для пагинации\n" +
",он передает прогресс в асептер и запускает анимацию в зависимости от прогресса и появления на сцене.\n" +
"PaginationPageComponent works in tandem with PaginationComponent, you need to hang it on the page\nfor pagination, it transfers progress to the asepter and starts animation depending on the progress\nand appearance on the scene.")]
	public class PaginationPageComponent : CitronComponent<PaginationPageComponent>
	{
		/// <summary>
		/// Assigned in CtorPartial; null! only suppresses the nullable warning until then.
		/// </summary>
		private FillStateHelper<State> fillStateHelper = null!;
		/// <summary>
		/// Last value handed to FillState(double); at 1 or above it forces the Animated marker.
		/// </summary>
		double progress;

		private enum AnimationType { Animated, Static }
		private readonly LimeReferenceHelper<INumberAcceptor> progressReferenceHelper;
		private readonly SelectAnimationsHelper<AnimationType> selectAnimationsHelper;

		public void FillState(double progress)
		{
			fillStateHelper.SetField(ref this.progress, progress, false);
			// The IsStarted check means only the first value starts OnFirstChanged; later calls
			// only update the field.
			if (!fillStateHelper.IsStarted)
			{
				fillStateHelper.Start(State.OnFirstChanged);
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(State.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			selectAnimationsHelper.OnOwnerChanged(Owner);
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start(State.OnInGame);
			}
			else
			{
				fillStateHelper.Stop(State.OnInGame);
			}
		}

		private void FillState(bool animated)
		{
			// All referenced acceptors receive the same progress before the marker is chosen.
			foreach (var referencedInstance in progressReferenceHelper.EnumerateReferencedInstances())
			{
				referencedInstance.Number = progress;
			}

			// Animated is chosen when the helper requests animation or progress has reached 1;
			// otherwise Static is chosen. For example, progress 0.4 without animation gives
			// Static, while progress 1.0 gives Animated even without animation. StartMode.Always
			// is used here, unlike the dot component's IgnoreSameMarker.
			selectAnimationsHelper.TryRunAnimation(
				animated || progress >= 1
					? AnimationType.Animated
					: AnimationType.Static, AnimationExtensions.StartMode.Always);
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// Reference to component that it is needed in order to implement the rewind strategy in pagination,
		/// receives the progress of pagination and returns what index of the object was clicked.<br/>
		/// Ссылка на компонент который нужен для того, чтобы реализовать стратегию перемотки в пагинации,
		/// получает прогресс пагинации и возвращает на какой индекс объекта было нажатие.
		/// </remarks>
		[YuzuMember]
		[TangerineTooltip("Ссылка на компонент который нужен для того, чтобы реализовать стратегию перемотки в пагинации,\n" +
			"получает прогресс пагинации и возвращает на какой индекс объекта было нажатие.\n\n" +
			"Reference to component that it is needed in order to implement the rewind strategy in pagination,\n" +
			"receives the progress of pagination and returns what index of the object was clicked.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> ProgressReference
		{
			get => progressReferenceHelper;
			// The readonly helper is updated in place from loaded data.
			set => progressReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// The name of the state animation.<br/>
		/// Название анимации состояния.
		/// </remarks>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Название анимации состояния.\n" +
			"The name of the state animation. ")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[Obsolete("Yuzu Only")]
		public string ShowingModeAnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// The name of the showing marker..<br/>
		/// Название маркера появления.
		/// </remarks>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Название маркера появления.\n" +
			"The name of the showing marker..")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string AnimatedMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(AnimationType.Animated);
			set => selectAnimationsHelper.SetMarkerId(AnimationType.Animated, value);
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// The name of the hiding marker.<br/>
		/// Название маркера скрытия
		/// </remarks>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Название маркера скрытия\n" +
			"The name of the hiding marker.")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[Obsolete("Yuzu Only")]
		public string StaticMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(AnimationType.Static);
			set => selectAnimationsHelper.SetMarkerId(AnimationType.Static, value);
		}


		public PaginationPageComponent()
		{
			// The target path is resolved relative to the owner; the empty name and the extra true
			// are passed as they stand.
			progressReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "",
				ReferenceTargetPathTypeEnum.Owner, true);
			// Registers Static and Animated with their display names. Owner is the value at
			// construction and is replaced in the owner-change hooks.
			selectAnimationsHelper = new SelectAnimationsHelper<AnimationType>(Owner, "ShowingMode",
				(AnimationType.Static, "Static"),
				(AnimationType.Animated, "Animated"));
			CtorPartial();
		}

		public IEnumerable<(string, object)> TangerineListAnimationIds() =>
			selectAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<(string, object)> TangerineListMarkerIds() =>
			selectAnimationsHelper.TangerineListMarkerIds(false);

		/// <summary>
		/// Unlike in the dot component, the owner is forwarded on every owner change, not only on
		/// in-game changes.
		/// </summary>
		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}

		void CtorPartial()
		{
			// The true and false flags are passed unchanged; FillState(bool) is the only callback,
			// with no start hook.
			fillStateHelper = new FillStateHelper<State>(true,
				false, FillState);
		}

		/// <summary>
		/// Stages passed to fillStateHelper.Start: OnBuilt from OnBuilt, OnInGame when entering the
		/// game, and OnFirstChanged from the first FillState(double).
		/// </summary>
		public enum State
		{
			OnInGame,
			OnBuilt,
			OnFirstChanged,
		}
	}
}
