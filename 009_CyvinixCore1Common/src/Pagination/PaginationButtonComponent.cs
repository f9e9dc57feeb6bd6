/*
 * Shows or hides a page-turn button by running marked animations, and passes clicks on the
 * referenced widgets to a callback. Callers give the visibility and the click action to the public
 * FillState. The fill-state helper, driven by its OnBuilt and OnInGame stages, then calls the
 * private FillState(bool), which picks the Show or Hide marker. Clicks reach OnClicked through the
 * handlers that CtorPartial attaches to each widget the clicked-widget reference resolves.
 */
using System.Collections.Generic;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Pagination
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Pagination/")]
	[TangerineTooltip("Работает в паре с PaginationScrollComponent, а также позволяет расширить простой PaginationComponent\n"
		+ "возможностью листания страниц по нажатию на кнопку.\n"
		+ "It works in tandem with PaginationScrollComponent, and also allows you to extend the simple\nPaginationComponent"
		+ " with the ability to turn pages at the click of a button.")]
	public class PaginationButtonComponent : CitronComponent<PaginationButtonComponent>
	{
		private FillStateHelper<Utils.FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		/// <summary>
		/// Both values are set inside one helper transaction; the click action is only stored here
		/// and is invoked on a later click.
		/// </summary>
		public void FillState(bool visible, System.Action clicked)
		{
			using (this.fillStateHelper.BeginTransaction())
			{
				this.fillStateHelper.SetField(ref this.visible, visible, false);
				this.fillStateHelper.SetField(ref this.clicked, clicked, false);
			}
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			this.fillStateHelper.Start(Utils.FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			// The animation helper got the owner at construction time, so it is handed each new
			// owner here.
			this.selectAnimationsHelper.OnOwnerChanged(this.Owner);

			// Only the OnInGame stage follows the owner; the OnBuilt stage started in OnBuilt is
			// not stopped here.
			if (this.Owner?.IsInGame() == true)
				this.fillStateHelper.Start(Utils.FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			else
				this.fillStateHelper.Stop(Utils.FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
		}

		private void FillState(bool animated)
		{
			// Only the visible flag decides the animation; the stored click action plays no part
			// in it.
			selectAnimationsHelper.TryRunAnimation(
				visible ? AnimationType.Show : AnimationType.Hide,
				startMode: AnimationExtensions.StartMode.IgnoreSameMarker,
				animated ? 0 : 1,
				AnimationExtensions.TriggersInvocationMode.InvokeAlways);
		}

		private bool visible;
		private System.Action clicked;

		/// <summary>
		/// Does nothing until a click action has been supplied through FillState.
		/// </summary>
		void OnClicked()
		{
			this.clicked?.Invoke();
		}

		private enum AnimationType
		{
			Show,
			Hide,
		}

		/// <summary>
		/// Created with the animation name "Mode" and the markers "Show" and "Hide"; the three Yuzu
		/// properties below read and write through it.
		/// </summary>
		private readonly SelectAnimationsHelper<AnimationType> selectAnimationsHelper;
		[TangerineStaticProperty]
		[global::Yuzu.YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineTooltip("Название анимации состояния \"кнопки\"\nThe name of the \"button\" state animation. ")]
		[System.Obsolete("Yuzu Only")]
		public string ModeAnimationId { get => selectAnimationsHelper.DisplayAnimationId; set => selectAnimationsHelper.DisplayAnimationId = value; }
		public System.Collections.Generic.IEnumerable<(string name, object value)> TangerineListAnimationIds() => selectAnimationsHelper.TangerineListAnimationIds();

		[TangerineStaticProperty]
		[global::Yuzu.YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineTooltip("Название маркера появления \"кнопки\"\nThe name of the \"button\" show marker.")]
		[System.Obsolete("Yuzu Only")]
		public string ShowMarkerId { get => selectAnimationsHelper.GetMarkerId(AnimationType.Show); set => selectAnimationsHelper.SetMarkerId(AnimationType.Show, value); }

		[TangerineStaticProperty]
		[global::Yuzu.YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListMarkerIds))]
		[TangerineTooltip("Название маркера скрытия \"кнопки\"\nThe name of the \"button\" hide marker.")]
		[System.Obsolete("Yuzu Only")]
		public string HideMarkerId { get => selectAnimationsHelper.GetMarkerId(AnimationType.Hide); set => selectAnimationsHelper.SetMarkerId(AnimationType.Hide, value); }

		public System.Collections.Generic.IEnumerable<(string name, object value)> TangerineListMarkerIds()
		{
			return selectAnimationsHelper.TangerineListMarkerIds(false);
		}

		/// <summary>
		/// Readonly so that the handlers set up in CtorPartial stay with this instance; the setter
		/// syncs a deserialized value into it instead of replacing it.
		/// </summary>
		private readonly LimeReferenceHelper<Widget> clickedWidgetReferenceHelper;
		[TangerineStaticProperty]
		[global::Yuzu.YuzuMember]
		[TangerineTooltip("Ссылка на объекты, которые будут отлавливать нажатие.\n"
			+ "Reference to objects that will catch the click.")]
		[System.Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> ClickedWidgetReference { get => clickedWidgetReferenceHelper; set => clickedWidgetReferenceHelper.SyncSetWith(value); }

		public PaginationButtonComponent()
		{
			this.selectAnimationsHelper = new SelectAnimationsHelper<AnimationType>(this.Owner, "Mode",
				(AnimationType.Show, "Show"),
				(AnimationType.Hide, "Hide"));
			this.clickedWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "ClickedWidget", Utils.ReferenceTargetPathTypeEnum.Owner);
			CtorPartial();
		}

		#region FillState
		/* GENERATED SECTION: DON'T CHANGE MANUALLY OR DIE!
		This section generated by TangerineStatefulGenerator.exe and will be regenerated every time source code will change. */
		private void CtorPartial()
		{
			// The method group binds to the private FillState(bool), not to the public overload
			// with two arguments.
			this.fillStateHelper = new FillStateHelper<Utils.FillStateHelperPredefinedEnums.HierarchyDependentComponent>(
				true,
				false,
				this.FillState
			);
			// Each resolved widget gets OnClicked added to its Clicked event, and the second
			// action removes it again.
			this.clickedWidgetReferenceHelper.Resetup(
				(widget) => widget.Clicked += this.OnClicked,
				(widget) => widget.Clicked -= this.OnClicked
			);
		}
		#endregion
	}
}
