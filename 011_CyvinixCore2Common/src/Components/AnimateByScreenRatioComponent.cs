/*
 * Picks an animation marker whose name encodes an aspect ratio and runs it on the owner, based on
 * either the owner widget's size or the game root's size. Every update pokes the FillStateHelper,
 * which calls OnFillState. That method returns unless the size changed since the last run, then
 * chooses a marker through GetProperIDUseRatio. The helper is started on OnBuilt and when the
 * owner enters the game, and stopped when it leaves. OnRestartState clears the cached size so the
 * next fill reapplies.
 */
using Lime;
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary> [Art]
	/// Вызывает нужную анимацию в зависимости от размера овнера или размера окна игры.
	/// Calls the desired animation depending on the size of the owner or the size of the game window.</summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("[Art]\nВызывает нужную анимацию в зависимости от размера овнера или размера окна игры.\nCalls the desired animation depending on the size of the owner or the size of the game window.")]
	public class AnimateByScreenRatioComponent : CitronComponent<AnimateByScreenRatioComponent>
	{
		public enum ParentType
		{
			Owner,
			GameRoot,
		}
		
		/// <summary>
		/// Size from the last applied fill. Null makes the next fill run whatever the size.
		/// </summary>
		Vector2? oldSize;
		FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent> fillStateHelper;
		
		private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;

		private ParentType type;

		protected override void OnUpdate(float delta)
		{
			base.OnUpdate(delta);
			fillStateHelper.ModelChanged(default);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnBuilt);
		}

		Vector2? GetSize()
		{
			// In Owner mode this is null when there is no owner or the owner is not a widget, and
			// OnFillState then skips.
			return Type switch
			{
				ParentType.Owner => Owner?.AsWidget?.Size,
				_ => Game.Root.Size
			};
		}

		void OnRestartState()
		{
			oldSize = default;
		}

		void OnFillState(bool animated)
		{
			var size = GetSize();
			// Markers are run only on a size change, never twice for the same size.
			if (Owner == null || !size.HasValue || oldSize.HasValue && oldSize.Value == size.Value) return;
			oldSize = size.Value;

			if (selectAnimationsHelper.HasAnimation())
			{
				// Width divided by height. For example, 1920x1080 gives about 1.78.
				var screenRatio = size.Value.X / size.Value.Y;
				string animName = GetProperIDUseRatio(screenRatio);
				if (!string.IsNullOrEmpty(animName))
				{
					Log.Instance.Debug($"AnimateByScreenRatioComponent on {Owner}:\n"
					                   + $"\tset {animName} marker\n"
					                   + $"\tfor target size {size.Value.X}x{size.Value.Y}");
					Owner.TryRunAnimation(animName, animationId: selectAnimationsHelper.AnimationId);
				}
			}
		}

		[YuzuMember]
		public ParentType Type
		{
			get => type;
			[Obsolete("Yuzu Only")]
			set => type = value;
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListAnimationIds))]
		[TangerineStaticProperty]
		[Obsolete("Yuzu Only")]
		public string AnimationId
		{
			get => selectAnimationsHelper.DisplayAnimationId;
			set => selectAnimationsHelper.DisplayAnimationId = value;
		}

		public AnimateByScreenRatioComponent()
		{
			selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(Owner);
			CtorPartial();
		}

		public IEnumerable<(string displayMarkerName, object markerId)> TangerineListAnimationIds()
		{
			return selectAnimationsHelper.TangerineListAnimationIds();
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);
			selectAnimationsHelper.OnOwnerChanged(Owner);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			OnInGameOwnerChangedPartial();
		}

		void OnInGameOwnerChangedPartial()
		{
			if (Owner?.IsInGame() ?? false) fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
			else fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyDependentComponent.OnInGame);
		}

		void CtorPartial()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyDependentComponent>(true, false, OnFillState, onRestartState: OnRestartState);
		}

		/// <summary>
		/// Marker names are read as width:height, and r also works as the separator, as in 16r9.
		/// Names that do not split into exactly two numbers are ignored. The method returns the
		/// marker with the smallest ratio not below screenRatio, or the widest marker when none is
		/// that wide. Example with 4:3, 16:9 and 21:9: a ratio of 1.5 or 1.78 picks 16:9, and 2.5
		/// falls back to 21:9. The result is empty when no name parses.
		/// </summary>
		string GetProperIDUseRatio(float screenRatio)
		{
			(float ratio, string animationId) largestRatio = (float.MinValue, "");
			(float ratio, string animationId) fittingRatio = (float.MaxValue, "");
			
			foreach ((string displayMarkerName, object markerId) in selectAnimationsHelper.TangerineListMarkerIds(false))
			{
				var words = displayMarkerName.Split(':', 'r');
				float screenWidth, screenHeight;
				if (words.Length != 2 || !float.TryParse(words[0], out screenWidth) || !float.TryParse(words[1], out screenHeight)) continue;
				float markerRatio = screenWidth / screenHeight;
				if (largestRatio.ratio < markerRatio)
				{
					largestRatio = (markerRatio, displayMarkerName);
				}
				// Keeps a marker that is at least as wide as the screen and strictly narrower than
				// the best fit so far. On equal ratios, the first one listed stays.
				if (!(screenRatio > markerRatio) && !(fittingRatio.ratio <= markerRatio))
				{
					fittingRatio = (markerRatio, displayMarkerName);
				}
			}

			return !string.IsNullOrEmpty(fittingRatio.animationId) ? fittingRatio.animationId : largestRatio.animationId;
		}
	}
}
