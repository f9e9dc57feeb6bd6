/*
 * Background fragment for the Match3 screen, whose animation and FadeOut marker are picked in the
 * Tangerine editor and stored through Yuzu. The helper built in the parameterless constructor
 * holds both choices. The two Yuzu properties read and write that helper, and the two list methods
 * feed the editor drop-downs. When the activity manager restores the stored fragment with a
 * fade-in, the fragment plays its FadeOut marker and removes itself from the activity once that
 * animation stops.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Assets;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Lime;
using Yuzu;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions;
using StartMode = Cyvinix.Core1.Common.Extensions.AnimationExtensions.StartMode;

namespace Robot.Layer3.Common.Match3Game;

/// <summary>
/// Fragment for Match3 background animation.
/// </summary>
public class FragmentMatch3Background : Fragment, ActivityManager.IStorableFragment
{
	private const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Background";

	private enum MarkerType
	{
		FadeOut,
	}
	
	/// <summary>
	/// Created in the parameterless constructor, which the layer constructor chains to, so the
	/// property setters always find it present.
	/// </summary>
	private readonly SelectAnimationsHelper<MarkerType> selectModeAnimationsHelper;

	/// <summary> Setup the fragment with specified layer. </summary>
	/// <param name="fragmentLayer"> Layer of the fragment. </param>
	public FragmentMatch3Background(int fragmentLayer) : this()
	{
		Setup(fragmentLayer);
	}

	/// <summary> Creates the fragment. </summary>
	/// <returns> New instance of <see cref="FragmentMatch3Background"/>. </returns>
	public static FragmentMatch3Background Create()
	{
		// Builds the instance with layer 10 and lets Load populate it from the asset at AssetPath.
		return Load<FragmentMatch3Background>(AssetPath, new FragmentMatch3Background(10));
	}

	void ActivityManager.IStorableFragment.OnStored(Activity fromActivity)
	{
	}
	
	void ActivityManager.IStorableFragment.OnRestored(ActivityManager.RestoreType state)
	{
		// Other restore types leave the fragment untouched; only a fade-in plays FadeOut with
		// IgnoreSameMarker and ties removal to the helper's animation stopping.
		if (state == ActivityManager.RestoreType.FadeIn)
		{
			selectModeAnimationsHelper.TryRunAnimation(MarkerType.FadeOut, StartMode.IgnoreSameMarker);
			this.SubscribeAnimationStopped(selectModeAnimationsHelper.AnimationId, RemoveFromActivityImmediately);
		}
	}
	
	/// <summary>
	/// This property presents animation name
	/// </summary>
	[YuzuMember]
	[TangerineDropDownListPropertyEditor(nameof(FragmentMatch3BackgroundListAnimationIds))]
	[TangerineStaticProperty]
	[Obsolete("Yuzu Only")]
	public string ModeAnimationId
	{
		set => selectModeAnimationsHelper.DisplayAnimationId = value;
		get => selectModeAnimationsHelper.DisplayAnimationId;
	}
	
	[YuzuMember]
	[TangerineDropDownListPropertyEditor(nameof(FragmentMatch3BackgroundListMarkerIds))]
	[TangerineStaticProperty]
	[Obsolete("Yuzu Only")]
	public string FadeOutMarkerId
	{
		set => selectModeAnimationsHelper.SetMarkerId(MarkerType.FadeOut, value);
		get => selectModeAnimationsHelper.GetMarkerId(MarkerType.FadeOut);
	}
	
	[Obsolete("For Yuzu only")]
	public FragmentMatch3Background()
	{
		selectModeAnimationsHelper = new SelectAnimationsHelper<MarkerType>(this, "Mode", 
			(MarkerType.FadeOut, nameof(MarkerType.FadeOut)) 
		);
	}
	
	public IEnumerable<(string, object)> FragmentMatch3BackgroundListAnimationIds() => 
		selectModeAnimationsHelper.TangerineListAnimationIds();

	public IEnumerable<(string, object)> FragmentMatch3BackgroundListMarkerIds() =>
		selectModeAnimationsHelper.TangerineListMarkerIds();
}
