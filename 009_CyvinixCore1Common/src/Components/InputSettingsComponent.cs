/*
 * Applies three serialized input flags to its owning widget. HitTestTarget goes on the node, while
 * AcceptMouseBeyondWidget and AcceptMouseThroughDescendants go on its Input. The setters go
 * through SetAnimatedField, and the values reach the widget only in FillState, which a
 * FillStateHelper calls back. The helper is started when the component is built and when it gets
 * an owner, stopped when the owner is removed, and notified after each animation pass.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;
using Widget = Lime.Widget;

namespace Cyvinix.Core1.Common.Components;

[AllowedComponentOwnerTypes(typeof(Widget))]
[TangerineRegisterComponent]
[TangerineMenuPath("Input/")]
[TangerineTooltip("[Art]\n" +
				  "Нужен для тонкой настройки таких параметров как HitTestTarget, AcceptMouseBeyondWidget,\n" +
				  "AcceptMouseThroughDescendants\n\n" +
				  "Needed for fine-tuning such parameters as HitTestTarget, AcceptMouseBeyondWidget,\n" +
				  "AcceptMouseThroughDescendants.")]
public class InputSettingsComponent : CitronComponent<InputSettingsComponent>
{
	private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

	private bool hitTestTarget;
	private bool acceptMouseBeyondWidget;
	private bool acceptMouseThroughDescendants;

	/// <summary>
	/// Setting a property does not touch the widget by itself; FillState is the only place the
	/// value is copied over.
	/// </summary>
	[YuzuMember]
	public bool HitTestTarget
	{
		get => hitTestTarget;
		[Obsolete("Yuzu Only")]
		set => this.SetAnimatedField(ref hitTestTarget, value);
	}

	[YuzuMember]
	public bool AcceptMouseBeyondWidget
	{
		get => acceptMouseBeyondWidget;
		[Obsolete("Yuzu Only")]
		set => this.SetAnimatedField(ref acceptMouseBeyondWidget, value);
	}

	[YuzuMember]
	public bool AcceptMouseThroughDescendants
	{
		get => acceptMouseThroughDescendants;
		[Obsolete("Yuzu Only")]
		set => this.SetAnimatedField(ref acceptMouseThroughDescendants, value);
	}

	public InputSettingsComponent()
	{
		fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
			true,
			false,
			onFillState: FillState);
	}

	protected override void OnBuilt()
	{
		base.OnBuilt();
		fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
	}

	protected override void OnOwnerChanged(Node oldOwner)
	{
		base.OnOwnerChanged(oldOwner);
		if (Owner != null)
		{
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}
		else
		{
			fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}
	}

	protected override void OnAnimated()
	{
		base.OnAnimated();
		fillStateHelper.ModelChanged(null);
	}

	/// <summary>
	/// The bool argument is unused. All three values are copied on every call, whether or not they
	/// changed.
	/// </summary>
	private void FillState(bool animated)
	{
		// Without an owner, a fill writes nothing.
		if (Owner == null)
		{
			return;
		}

		Owner.HitTestTarget = HitTestTarget;
		Owner.AsWidget.Input.AcceptMouseBeyondWidget = acceptMouseBeyondWidget;
		Owner.AsWidget.Input.AcceptMouseThroughDescendants = acceptMouseThroughDescendants;
	}
}
