/*
 * Shows or hides the widget by playing "Show" and "Hide" markers on one animation, which the
 * editor picks through the Mode drop-down. PresentationLocker is built with Show and Hide as its
 * two callbacks. Outside content editing, the widget starts in the "Hide" view once built, and the
 * editor reports its mode and transform properties as locked.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem
{
	[TangerineRegisterNode]
	[TangerineMenuPath(@"Custom/Cut Scenes/")]
	public class CutSceneCadreWidget : CitronBaseFrame, IPropertyLocker
	{
		public readonly LockHelper PresentationLocker;
		/// <summary>
		/// When false, Show and Hide rewind the chosen animation right after starting it instead of
		/// leaving it to play.
		/// </summary>
		private bool isAnimated = true;

		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;

		public CutSceneCadreWidget()
		{
			// Built with no markers, so the helper only selects the animation id, while the marker
			// names stay fixed as "Show" and "Hide".
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode", Array.Empty<(SelectAnimationsHelper.VoidMarkers, string)>());

			PresentationLocker = new LockHelper(Show, Hide);
		}

		[YuzuMember, TangerineDropDownListPropertyEditor("TangerineListModeAnimationIds"), TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string ModeAnimationId
		{
			get
			{
				return selectModeAnimationsHelper.DisplayAnimationId;
			}
			set
			{
				selectModeAnimationsHelper.DisplayAnimationId = value;
			}
		}
		public IEnumerable<(string, object)> TangerineListModeAnimationIds()
		{
			return selectModeAnimationsHelper.TangerineListAnimationIds();
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			if (!this.IsContentEditing())
			{
				this.SetupInitialViewOnBuilt(
					(null, "Hide")
				);
			}
		}

		/// <summary>
		/// Returns true for the mode animation id and the position, scale and pivot properties,
		/// whatever isExternal says, and false for any other name.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			switch (propertyName)
			{
				case nameof(ModeAnimationId):
				case nameof(Position):
				case nameof(Scale):
				case nameof(Pivot):
					return true;
			}
			return false;
		}
		private void Hide()
		{
			Animation animation;
			Animations.TryFind(selectModeAnimationsHelper.AnimationId, out animation);
			// A Show whose animation has not yet advanced is turned into a stop on the "Hide"
			// marker, rather than playing Hide from the start.
			if (animation != null && animation.RunningMarkerId == "Show" && animation.GetElapsedTime() <= 0.0)
			{
				animation.IsRunning = false;
				animation.RunningMarkerId = "Hide";
			}
			else
			{
				TryRunAnimation("Hide", selectModeAnimationsHelper.AnimationId);
				if (!isAnimated)
				{
					this.RewindAnimation(selectModeAnimationsHelper.AnimationId, 1f);
				}
			}
		}
		private void Show()
		{
			Animation animation;
			Animations.TryFind(selectModeAnimationsHelper.AnimationId, out animation);
			// Mirrors Hide: if the Hide marker has not advanced yet, the animation is stopped and
			// switched to the "Show" marker.
			if (animation != null && animation.IsMarkerAdvanced("Hide") == false)
			{
				animation.IsRunning = false;
				animation.RunningMarkerId = "Show";
			}
			else
			{
				TryRunAnimation("Show", selectModeAnimationsHelper.AnimationId);
				if (!isAnimated)
				{
					this.RewindAnimation(selectModeAnimationsHelper.AnimationId, 1f);
				}
			}
		}
	}
}
