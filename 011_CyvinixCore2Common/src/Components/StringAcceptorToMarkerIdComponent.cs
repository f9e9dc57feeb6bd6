/*
 * Plays a marker, received as text, on an animation chosen in the editor and found on the owner or
 * its ancestors. The marker id is stored through fillStateHelper. Its callback FillStateInner
 * resolves the id and calls TryRunAnimation with the configured StartMode, InvocationMode and
 * SearchType. selectAnimationsHelper follows the owner, supplies the animation id used for
 * playback and fills the editor dropdowns. Building the component or attaching an owner starts the
 * state helper, and detaching stops it.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using static Cyvinix.Core1.Common.Utils.SelectAnimationsHelper;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Компонент, умеющий принимать markerId и запускать у выбранной анимации этот маркер.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Компонент, умеющий принимать markerId и запускать у выбранной анимации этот маркер.\n\n" +
					"A component that can accept a markerId and launch this marker on the selected animation.")]
	public class StringAcceptorToMarkerIdComponent : CitronComponent<StringAcceptorToMarkerIdComponent>, ITextAcceptor, IReferencableComponent, IPropertyLocker
	{
		[TangerineStaticProperty] [YuzuMember] public string Id { get; [Obsolete("Yuzu Only")] set; }

		[TangerineStaticProperty]
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineDropDownListPropertyEditor(nameof(ListAnimationIds))]
		[TangerineTooltip("Анимация, маркер которой будет запускаться.\n\nThe animation whose marker will be triggered.")]
		public string AnimationId
		{
			// This serialized property proxies the helper's DisplayAnimationId, while playback
			// reads selectAnimationsHelper.AnimationId instead.
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}
		
		[TangerineStaticProperty]
		[YuzuMember]
		[TangerineTooltip("Тип запуска триггеров.\n\nTriggers Invocation Mode")]
		public Cyvinix.Core1.Common.Extensions.AnimationExtensions.TriggersInvocationMode InvocationMode { get; [Obsolete("Yuzu Only")] set; }

		[TangerineStaticProperty]
		[YuzuMember]
		[TangerineTooltip("Условия запуска маркера.\n\nMarkers start mode.")]
		public Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode StartMode { get; [Obsolete("Yuzu Only")] set; } = Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode.Always;
		
		[TangerineStaticProperty]
		[YuzuMember]
		[TangerineTooltip("Способ поиска подходящей анимации:\n" +
						"Direct - на текущей ноде;\n" +
						"Ancestors - текущая нода плюс все Parent по иерархии.\n\n" +
						"How to find a sutable animation:\n" +
						"Direct - on the current node;\n" +
						"Ancestors - the current node plus all Parents in Hierarchy.\n")]
		public Cyvinix.Core1.Common.Extensions.AnimationExtensions.SearchType SearchType { get; [Obsolete("Yuzu Only")] set; }

		[TangerineStaticProperty]
		[YuzuMember]
		[TangerineTooltip("Маркер, запускаемый при пустом пришедшем маркере. Если он сам пустой - ничего не запускается.\n\n" +
						"The Marker that is ran when the accepted markerId is null. If it itself is null, nothing is ran.")]
		public string DefaultMarkerId { get; [Obsolete("Yuzu Only")] set; }

		string ITextAcceptor.Text { set => fillStateHelper.SetField(ref markerId, value); }

		private string markerId;
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		/// <summary>
		/// The helper is built with a null first argument, the name "Animation" and an empty array
		/// of marker and animation-name pairs.
		/// </summary>
		private readonly SelectAnimationsHelper<VoidMarkers> selectAnimationsHelper = new SelectAnimationsHelper<VoidMarkers>(
			null,
			"Animation", Array.Empty<(VoidMarkers voidMarkers, string animationName)>());

		public StringAcceptorToMarkerIdComponent()
		{
			CtorPartial();
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			
			// The animation helper learns the new owner before fillStateHelper is started or
			// stopped.
			selectAnimationsHelper.OnOwnerChanged(Owner);
			OnOwnerChangedPartial();
		}

		private void CtorPartial()
		{
			// The helper is created here with FillStateInner as its callback. It must exist before
			// OnBuilt or OnOwnerChanged call Start.
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true,
				false, FillStateInner);
		}

		private void OnOwnerChangedPartial()
		{
			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			// Only null falls back to DefaultMarkerId. An empty string received through Text is
			// passed on as it is, and when both values are null nothing runs.
			var id = markerId ?? DefaultMarkerId;

			if (id != null)
			{
				// The call passes 0 for an animated refresh and 1 otherwise. SearchType decides
				// whether only the owner or also its ancestors are searched for the animation.
				Owner.TryRunAnimation(id, selectAnimationsHelper.AnimationId, StartMode, animated ? 0 : 1, InvocationMode, SearchType);
			}
		}

		/// <summary>
		/// This method feeds the AnimationId dropdown, which refers to it by nameof.
		/// </summary>
		public IEnumerable<(string name, object value)> ListAnimationIds()
		{
			return selectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string name, object value)> ListMarkerIds()
		{
			return selectAnimationsHelper.TangerineListMarkerIds();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Edits that are not external never lock anything. For external edits, only StartMode,
			// InvocationMode and AnimationId are locked.
			if (!isExternal)
			{
				return false;
			}

			switch (propertyName)
			{
				case nameof(StartMode):
				case nameof(InvocationMode):
				case nameof(AnimationId):
					return true;
			}

			return false;
		}
	}
}
