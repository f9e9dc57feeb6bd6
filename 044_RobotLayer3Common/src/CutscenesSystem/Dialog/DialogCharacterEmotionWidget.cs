/*
 * Holds one character emotion asset and plays a named marker on its "Mode" animation. It remembers
 * the last name it was asked for, so HideAnimation can later play that name with "_hide" added.
 * FillState starts a marker only when the name is not blank and the marker is not already running
 * on that animation. GetAnimationMarkers returns the markers of the selected animation, or the
 * default animation's markers when the id is not found.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Cut Scenes/")]
	public class DialogCharacterEmotionWidget : CitronBaseFrame
	{
		private string animationName;
		
		private string name = "";
		
		[YuzuMember]
		public string Name
		{
			get => name;
			[Obsolete("Yuzu Only")]
			set => name = value;
		}

		/// <summary>
		/// The serialized editor value goes through DisplayAnimationId, while run-time lookups in
		/// this class use AnimationId.
		/// </summary>
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;
		[YuzuMember]
		[TangerineDropDownListPropertyEditor((nameof(TangerineListModeAnimationIds)))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get => selectModeAnimationsHelper.DisplayAnimationId;
			set => selectModeAnimationsHelper.DisplayAnimationId = value;
		}
		
		public string ModeRuntimeAnimationId => selectModeAnimationsHelper.AnimationId;


		public DialogCharacterEmotionWidget() : base()
		{
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");
		}

		public MarkerList GetAnimationMarkers()
		{
			// When no animation has the helper's id, a list built from DefaultAnimation is
			// returned instead of nothing.
			if (!Animations.TryFind(selectModeAnimationsHelper.AnimationId, out var a))
			{
				return new MarkerList(DefaultAnimation);
			}

			return a.Markers;
		}

		public void HideAnimation()
		{
			// Does nothing before the first FillState. The "_hide" check keeps a second call from
			// asking for a name such as "smile_hide_hide".
			if (!string.IsNullOrEmpty(animationName) && !animationName.Contains("_hide"))
			{
				FillState(animationName + "_hide");
			}
		}
		
		public void FillState(string animationName)
		{
			FillStatePartial(animationName);
		}
		
		public IEnumerable<(string, object)> TangerineListModeAnimationIds()
		{
			return selectModeAnimationsHelper.TangerineListAnimationIds();
		}

		private void FillStatePartial(string animationName)
		{
			// The name is stored even when no marker is started below, so HideAnimation always
			// targets the latest request.
			this.animationName = animationName;
			var currentAnimation = this.GetAnimationCurrentRunningMarkerId(selectModeAnimationsHelper.AnimationId);
			// A marker that is already running is not restarted. For example, FillState("smile")
			// twice in a row leaves the running "smile" alone.
			if (currentAnimation == null ||
			    (currentAnimation != null && !currentAnimation.Equals(animationName)))
			{
				if (!string.IsNullOrWhiteSpace(animationName))
				{
					TryRunAnimation(animationName, selectModeAnimationsHelper.AnimationId);
				}
			}
		}
	}
}
