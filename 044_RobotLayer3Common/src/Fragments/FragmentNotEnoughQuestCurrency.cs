/*
 * A popup that previews the next Match3 level when quest currency runs short. Its one state
 * method, FillState, is given to a FillStateHelper. It writes the next level's number into every
 * referenced number acceptor. It then plays an available or unavailable marker on the referenced
 * nodes, depending on whether a next level exists. Animation and marker ids are serialized fields
 * with defaults, and the popup takes hit tests once it is built.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Match3Meta;
using Yuzu;

namespace Robot.Layer3.Common.Fragments
{
	public class FragmentNotEnoughQuestCurrency : PopupFragment
	{
		/// <summary>
		/// Resolved by the name "LevelNumber" among descendants, as set in the constructor.
		/// </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<INumberAcceptor> CurrentLevelNumberReference
		{
			get => currentLevelNumberReferenceHelper;
			set => currentLevelNumberReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Node> CurrentLevelAnimationReference
		{
			get => currentLevelAnimationReferenceHelper;
			set => currentLevelAnimationReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		public string OptionAnimationId {
			get => optionAnimationId;
			[Obsolete("Yuzu Only")]set => optionAnimationId = value;
		}
		
		[YuzuMember]
		public string OptionAvailableMarkerId {
			get => optionAvailableMarkerId;
			[Obsolete("Yuzu Only")]set => optionAvailableMarkerId = value;
		}
		
		[YuzuMember]
		public string OptionUnavailableMarkerId {
			get => optionUnavailableMarkerId;
			[Obsolete("Yuzu Only")]set => optionUnavailableMarkerId = value;
		}

		private const string AssetPath =
			"Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentNotEnoughQuestCurrencyPopup";

		/// <summary>
		/// With the two marker ids below, these defaults apply unless the serialized data overrides
		/// them.
		/// </summary>
		private string optionAnimationId = "Option";
		
		private string optionAvailableMarkerId = "Available";
		
		private string optionUnavailableMarkerId = "Unavailable";

		private FillStateHelper fillStateHelper;

		private readonly LimeReferenceHelper<INumberAcceptor> currentLevelNumberReferenceHelper;
		private readonly LimeReferenceHelper<Node> currentLevelAnimationReferenceHelper;
		
		/*************************************************************************/
		#region Яку/Yuzu
		/*************************************************************************/
		[Obsolete("Yuzu Only")]
		public FragmentNotEnoughQuestCurrency()
		{
			currentLevelNumberReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, null, ReferenceTargetPathTypeEnum.Descendants, false, true, "LevelNumber");
			currentLevelAnimationReferenceHelper = new LimeReferenceHelper<Node>(this, "@BtnPlay");
			
			CtorPartial();
		}
		
		private void CtorPartial()
		{
			// Wraps FillState, which takes an animated flag, in a helper. The three booleans are
			// passed as given.
			fillStateHelper = new FillStateHelper(true, true, false, FillState);
		}
		#endregion Яку/Yuzu
		/*************************************************************************/
		
		/*************************************************************************/
		#region Обновление стейта/Update state
		private void FillState(bool animated)
		{
			// A null preview means there is no next level. That case drives both branches below.
			var nextLevel = Match3MetaManager.Instance.GetNextLevelPreview();
			foreach (var levelNumberAcceptor in currentLevelNumberReferenceHelper.EnumerateReferencedInstances())
			{
				// Shows 0 when there is no next level.
				levelNumberAcceptor.Number = nextLevel?.LevelNumber ?? 0;
			}
			foreach (var animationNode in currentLevelAnimationReferenceHelper.EnumerateReferencedInstances())
			{
				// Example: a preview exists, so "Available" is run on the "Option" animation; with
				// no preview, "Unavailable" is run.
				animationNode.TryRunAnimation(nextLevel != null ? optionAvailableMarkerId : optionUnavailableMarkerId, optionAnimationId);
			}
		}
		#endregion Обновление стейта/Update state
		/*************************************************************************/

		public static FragmentNotEnoughQuestCurrency Create() => Load<FragmentNotEnoughQuestCurrency>(AssetPath, new FragmentNotEnoughQuestCurrency());

		protected override void OnBuilt()
		{
			base.OnBuilt();
			// Set after base.OnBuilt so the popup receives hit tests.
			HitTestTarget = true;
		}
	}
}
