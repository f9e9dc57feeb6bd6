/*
 * Shows a character emotion using two copies of the same emotion asset, placed under the
 * "FirstCharacter" and "LastCharacter" frames, and switches between them. Each new animation name
 * flips which copy is active. The active copy plays the new emotion, the other copy plays its
 * "_hide" marker, and the widget's Mode animation runs the matching transparency marker. Asking
 * again for the current name does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.CutscenesSystem.Dialog
{
	[TangerineRegisterNode]
	[TangerineMenuPath("Custom/Cut Scenes/")]
	public class DialogCharacterWidget : CitronBaseFrame
	{
		private const string LastTransparentIn = "LastTransparentIn";
		private const string FirstTransparentIn = "FirstTransparentIn";
		
		/// <summary>
		/// The frame is looked up by name on this widget on each access.
		/// </summary>
		private NodeReference<Frame> firstCharacterRef = new NodeReference<Frame>("FirstCharacter");
		private NodeReference<Frame> lastCharacterRef = new NodeReference<Frame>("LastCharacter");
		/// <summary>
		/// Both copies load from the same TanPath, so either one can show any emotion. Each is
		/// created once and kept.
		/// </summary>
		private LoadOnceAssetNode<DialogCharacterEmotionWidget> firstEmotion;
		private LoadOnceAssetNode<DialogCharacterEmotionWidget> lastEmotion;

		private Frame FirstCharacter => firstCharacterRef?.GetNode(this);
		private Frame LastCharacter => lastCharacterRef?.GetNode(this);
		
		private bool isFirstActive;
		private string animationName;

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

		// Тут данные
		public string NameCharacter => firstEmotion?.Value.Name;

		public DialogCharacterWidget() : base()
		{
			selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Mode");
		}

		public void FillState(string characterTanPath, string animationName)
		{
			CreateCharacter(characterTanPath);

			// The early return comes after CreateCharacter, so the copies are still created even
			// when the name is unchanged.
			if (!string.IsNullOrEmpty(this.animationName) && this.animationName == animationName) return;

			this.animationName = animationName;

			// The first distinct name sets this to true, so the first copy plays it and
			// LastTransparentIn runs; the next distinct name goes to the last copy.
			isFirstActive = !isFirstActive;

			// Each copy is added only while its frame is empty, so repeated calls do not stack
			// extra nodes.
			if (firstEmotion != null &&
			    FirstCharacter != null &&
			    FirstCharacter.Nodes.Count <= 0)
			{
				FirstCharacter.AddNode(firstEmotion.Value);
			}

			if (lastEmotion != null &&
			    LastCharacter != null &&
			    LastCharacter.Nodes.Count <= 0)
			{
				LastCharacter.AddNode(lastEmotion.Value);
			}

			FillStatePartial(this.animationName);
		}
	
		public IEnumerable<(string, object)> TangerineListModeAnimationIds()
		{
			return selectModeAnimationsHelper.TangerineListAnimationIds();
		}

		#region private methods

		void CreateCharacter(string characterTanPath)
		{
			if(string.IsNullOrEmpty(characterTanPath)) return;
			
			if (firstEmotion == null)
			{
				firstEmotion = new LoadOnceAssetNode<DialogCharacterEmotionWidget>(
					characterTanPath,
					AssetsManager.PreloadAssetsType.Always);
			}

			if (lastEmotion == null)
			{
				lastEmotion = new LoadOnceAssetNode<DialogCharacterEmotionWidget>(
					characterTanPath,
					AssetsManager.PreloadAssetsType.Always);
			}
		}

		//Это id спрайта (например, 010_03)
		public string GetCharacterId()
		{
			// Read from the last copy; both copies share one asset path.
			return lastEmotion?.Value.Id;
		}

		private void FillStatePartial(string animationName)
		{
			if(firstEmotion == null ||
			   lastEmotion == null) return;
	
			var currentAnimation = this.GetAnimationCurrentRunningMarkerId(selectModeAnimationsHelper.AnimationId);
			// The first copy is paired with LastTransparentIn and the last copy with
			// FirstTransparentIn.
			if (isFirstActive)
			{
				// The swap is skipped when this side's transition marker is already the running
				// marker on the Mode animation.
				if (currentAnimation == null ||
				    (currentAnimation != null && !currentAnimation.Equals(LastTransparentIn)))
				{
					firstEmotion.Value.FillState(animationName);
					lastEmotion.Value.HideAnimation();
					TryRunAnimation(LastTransparentIn, selectModeAnimationsHelper.AnimationId);
				}
			}
			else
			{
				if (currentAnimation == null ||
				    (currentAnimation != null && !currentAnimation.Equals(FirstTransparentIn)))
				{
					lastEmotion.Value.FillState(animationName);
					firstEmotion.Value.HideAnimation();
					TryRunAnimation(FirstTransparentIn, selectModeAnimationsHelper.AnimationId);
				}
			}
		}

		#endregion
	}
}
