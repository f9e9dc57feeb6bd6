/*
 * Keeps the owner node's AnimationSpeed equal to a serialized multiplier held between 0 and 1. The
 * property setter clamps out-of-range input, logs a warning, and then stores the value through
 * SetAnimatedField. A FillStateHelper is started when the component is built and when it gains an
 * owner, and stopped when it loses one. It is also told of model changes after each animation
 * pass. Its fill callback copies the stored multiplier onto Owner.AnimationSpeed.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components;

/// <summary>
/// Sets the animation speed of the owner node. The value is clamped to the range from zero to one.
/// </summary>
[TangerineRegisterComponent]
[TangerineMenuPath("Animation/")]
[TangerineTooltip("[Art]\n" +
				  "Задает скорось вопроизведения анимации на отрезке от 0 до 1.\n" +
				  "При вводе значения в не границ, значения подгоняются в рамках границ.\n\n" +
				  "Sets the speed of animation playback in the range from 0 to 1.\n" +
				  "When you enter a value outside the bounds, the values are adjusted within the bounds.")]
public class AnimationSpeedComponent : CitronComponent<AnimationSpeedComponent>
{
	[YuzuMember]
	[TangerineValidRange(min: 0, max: 1, WarningLevel = ValidationResult.Error)]
	public float AnimationSpeedMultiplier
	{
		get => animationSpeedMultiplier;
		[Obsolete("Yuzu Only")]
		set
		{
			// Example: 1.5 logs "...should be no more than 1" and stores 1, while -0.2 logs "...at
			// least 0" and stores 0; only one branch can match, so the message names one bound.
			if (value > 1 || value < 0)
			{
				string warning = "In the AnimationSpeedComponent";
				// Owner can be null here, in which case the message names no node.
				if (Owner != null)
				{
					warning += $" of the {Owner.Id} in {Owner.Trigger}";
				}

				warning += ", AnimationSpeedMultiplier is set incorrectly, since the value of AnimationSpeedMultiplier should be ";
				if (value > 1)
				{
					value = 1;
					warning += "no more than 1";
				}

				if (value < 0)
				{
					value = 0;
					warning += "at least 0";
				}

				Log.Instance.Warning(warning);
			}

			this.SetAnimatedField(ref animationSpeedMultiplier, value);
		}
	}

	private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;
	/// <summary>
	/// Defaults to 1. The setter is the only place that writes it, so it never leaves the range 0
	/// to 1.
	/// </summary>
	private float animationSpeedMultiplier = 1f;

	public AnimationSpeedComponent()
	{
		fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
			true,
			false,
			onFillState: FillStateInner);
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
	/// Virtual so derived classes can change what is written to the owner; the bool argument is not
	/// used here.
	/// </summary>
	protected virtual void FillStateInner(bool animated)
	{
		Owner.AnimationSpeed = animationSpeedMultiplier;
	}
}
