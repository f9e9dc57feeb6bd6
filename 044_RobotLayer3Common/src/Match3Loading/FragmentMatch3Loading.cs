/*
 * Loading transition fragment whose animation suffix chooses the hint shown while a Match3 level
 * loads. On a fade-in it collects the hint ids present as Normal-prefixed markers in the selected
 * animation. It passes them, with the latest passed and next level numbers, to
 * Match3LoadingHintsManager to pick a hint, and returns that hint's id. Normal and fade-out
 * transitions reuse the hint already picked.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using static Robot.Layer3.Common.Common.TransitionFragment;
using Robot.Layer3.Common.Match3Meta;
using Yuzu;

namespace Robot.Layer3.Common.Match3Loading;

/// <summary>
/// The FragmentMatch3Loading class is responsible for setting up an animation for a loading scene in a
/// Match3 game, including selecting a random hint to be displayed based on the target level.
/// </summary>
[AssetPath("Group_Match3Loading/Assets_Fragments/Scenes/FragmentMatch3Loading")]
public class FragmentMatch3Loading : Factory<FragmentMatch3Loading>
{
	private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectAnimationsHelper;

	protected override string GetAnimationSuffix()
	{
		switch (TransitionType)
		{
			// Normal and FadeOut return the stored id, which is null if no hint was generated or
			// none matched.
			case Common.TransitionFragment.Type.Normal:
				return Match3LoadingHintsManager.Instance.GetCurrentTutorialId();
			case Common.TransitionFragment.Type.FadeOut:
				return Match3LoadingHintsManager.Instance.GetCurrentTutorialId();
			case Common.TransitionFragment.Type.FadeIn:
			{
				var availableTutorialsIds = GetAvailableTutorialsIds();
				var previewLevel = Match3MetaManager.Instance.GetLatestPassedLevelPreview();
				// A missing preview falls back to level 0; for example, no passed level and next
				// level 1 give the pair (0, 1).
				var latestPassedLevelNumber = previewLevel?.LevelNumber ?? 0;
				var previewNextLevel = Match3MetaManager.Instance.GetNextLevelPreview();
				var nextLevelNumber = previewNextLevel?.LevelNumber ?? 0;
				Match3LoadingHintsManager.Instance.GenerateRandomHint(availableTutorialsIds, latestPassedLevelNumber,
					nextLevelNumber);
				return Match3LoadingHintsManager.Instance.GetCurrentTutorialId();
			}
		}

		// Reached only for transition types not handled above.
		return base.GetAnimationSuffix();
	}
	
	private List<string> GetAvailableTutorialsIds()
	{
		var ids = new List<string>();
		if (Animations.TryFind(selectAnimationsHelper.AnimationId, out var animation))
		{
			foreach (var marker in animation.Markers)
			{
				// A marker named NormalPrefix followed by an id contributes that id with the
				// prefix stripped; nothing is added if the selected animation is not found.
				if (marker.Id.StartsWith(NormalPrefix))
				{
					ids.Add(marker.Id.Substring(NormalPrefix.Length));
				}
			}
		}

		return ids;
	}

	/// <summary>
	/// This property represents the ID of an animation file associated with a scene.
	/// </summary>
	[YuzuMember]
	[TangerineDropDownListPropertyEditor(nameof(TangerineFragmentMatch3LoadingListAnimationIds))]
	[TangerineStaticProperty]
	[Obsolete("Yuzu Only")]
	public string AnimationModeId
	{
		set => selectAnimationsHelper.DisplayAnimationId = value;
		get => selectAnimationsHelper.DisplayAnimationId;
	}

	public FragmentMatch3Loading()
	{
		selectAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(this, "Default");
	}

	public IEnumerable<(string, object)> TangerineFragmentMatch3LoadingListAnimationIds() =>
		selectAnimationsHelper.TangerineListAnimationIds();
}
