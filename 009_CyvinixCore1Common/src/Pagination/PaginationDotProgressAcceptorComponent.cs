/*
 * Drives one pagination dot. The parent PaginationDotsProgressAcceptorComponent calls the public
 * FillState with four values: the dot's index, its fill fraction, whether it should be shown, and
 * a click callback. The values are staged in fillStateHelper. That helper is given the private
 * FillState(bool) as its callback and is started from OnBuilt and OnInGameOwnerChanged. The
 * callback picks the Show or Hide marker and copies the fraction into every referenced
 * INumberAcceptor. Clicks on the referenced widgets come back through OnClicked, which passes the
 * stored index to the callback.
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
@"Работает в паре с PaginationDotsProgressAcceptorComponent, нужно вешать этот компонент, на объект,
находящийся в иерархии, который мы передаем как шаблон.
It works in tandem with PaginationDotsProgressAcceptorComponent, you need to hang this component
on an object in the hierarchy, which we pass as a template.")]
	public class PaginationDotProgressAcceptorComponent : CitronComponent<PaginationDotProgressAcceptorComponent>
	{
		/// <summary>
		/// Assigned in CtorPartial rather than at declaration, so the field is not readonly; its
		/// callback is FillState(bool).
		/// </summary>
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		/// <summary>
		/// Last values handed in by the parent. fraction goes to the number acceptors, visible
		/// picks the marker, and index is what a click reports.
		/// </summary>
		int index;
		double fraction;
		bool visible;
		Action<int>? clicked;

		/// <summary>
		/// Keys for the two markers; the constructor registers them with the display names "Show"
		/// and "Hide".
		/// </summary>
		private enum AnimationType { Show, Hide }

		private readonly SelectAnimationsHelper<AnimationType> selectAnimationsHelper;
		private readonly LimeReferenceHelper<Widget> clickedWidgetReferenceHelper;
		private readonly LimeReferenceHelper<INumberAcceptor> numberAcceptorReferenceHelper;

		/// <summary>
		/// The parent passes visible as nodesCount &gt; 1, so a lone dot gets Hide. A dot at
		/// neither fromIndex nor toIndex gets fraction 0. For example, with 3 dots, fromIndex 0,
		/// toIndex 1 and fraction 0.3, the dots get 0.3, 0.7 and 0.
		/// </summary>
		public void FillState(
			int index,
			double fraction,
			bool visible,
			Action<int>? clicked)
		{
			using (fillStateHelper.BeginTransaction())
			{
				fillStateHelper.SetField(ref this.index, in index,false);
				fillStateHelper.SetField(ref this.fraction, in fraction,false);
				fillStateHelper.SetField(ref this.visible, in visible,false);
				fillStateHelper.SetField(ref this.clicked, in clicked,false);
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			// Re-points the animation helper at the current owner, because the constructor could
			// only pass the Owner value it had at construction time.
			selectAnimationsHelper.OnOwnerChanged(Owner);
			// Leaving the game stops only the OnInGame stage; the OnBuilt stage started in OnBuilt
			// is not stopped here.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			}
		}


		void FillState(bool animated)
		{
			// visible true selects Show and false selects Hide. animated maps to 0f for the third
			// argument and non-animated maps to 1f.
			selectAnimationsHelper.TryRunAnimation(visible ? AnimationType.Show : AnimationType.Hide,
				AnimationExtensions.StartMode.IgnoreSameMarker, animated ? 0f : 1f);
			// Every referenced acceptor gets the same fraction; with no references nothing is
			// written.
			foreach (var numberAcceptor in numberAcceptorReferenceHelper.EnumerateReferencedInstances())
			{
				numberAcceptor.Number = fraction;
			}
		}

		void OnClicked()
		{
			// Reports the index stored by the last FillState; nothing happens while no callback
			// has been given.
			clicked?.Invoke(index);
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
		public string ModeAnimationId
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
		public string ShowMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(AnimationType.Show);
			set => selectAnimationsHelper.SetMarkerId(AnimationType.Show, value);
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
		public string HideMarkerId
		{
			get => selectAnimationsHelper.GetMarkerId(AnimationType.Hide);
			set => selectAnimationsHelper.SetMarkerId(AnimationType.Hide, value);
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// Reference to objects that will receive progress.<br/>
		/// Ссылка на объекты, которые будут принимать прогресс.
		/// </remarks>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на объекты, которые будут принимать прогресс.\nReference to objects that will receive progress.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> NumberAcceptorReference
		{
			get => numberAcceptorReferenceHelper;
			// The backing field is readonly, so loaded data is synced into the existing helper
			// instead of replacing it.
			set => numberAcceptorReferenceHelper.SyncSetWith(value);
		}

		/// <summary>
		/// Yuzu Only
		/// </summary>
		/// <remarks>
		/// Reference to objects that will catch the click.<br/>
		/// Ссылка на объекты, которые будут отлавливать нажатие.
		/// </remarks>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на объекты, которые будут отлавливать нажатие.\nReference to objects that will catch the click.")]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ClickedWidgetReference
		{
			get => clickedWidgetReferenceHelper;
			// Syncing in place keeps the Clicked hooks set up in CtorPartial on the same helper
			// instance.
			set => clickedWidgetReferenceHelper.SyncSetWith(value);
		}

		public IEnumerable<(string, object)> TangerineListAnimationIds() =>
			selectAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<(string, object)> TangerineListMarkerIds() =>
			selectAnimationsHelper.TangerineListMarkerIds(false);

		public PaginationDotProgressAcceptorComponent()
		{
			// The animation helper receives Owner as it is at construction and is re-pointed in
			// OnInGameOwnerChanged. Both reference helpers resolve their targets relative to the
			// owner.
			selectAnimationsHelper = new SelectAnimationsHelper<AnimationType>(Owner, "Mode",
				(AnimationType.Show, "Show"),
				(AnimationType.Hide, "Hide"));
			clickedWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "ClickedWidget",
				ReferenceTargetPathTypeEnum.Owner);
			numberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "NumberAcceptor",
				ReferenceTargetPathTypeEnum.Owner);
			CtorPartial();
		}

		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
				true,false,FillState);
			// The first lambda adds OnClicked to each referenced widget's Clicked event and the
			// second removes it. The dot therefore reacts only to clicks on the widgets its
			// reference resolves to.
			clickedWidgetReferenceHelper.Resetup(widget => widget.Clicked += OnClicked, widget => widget.Clicked -= OnClicked);
		}
	}
}
