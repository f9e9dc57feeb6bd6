/*
 * Main-menu fragment whose referenced widget opens the World loading activity when clicked. Setup
 * passes the reference helper two callbacks, one that adds the click handler to a widget and one
 * that removes it. Create loads the main menu scene into an instance set up on layer 50.
 */
using System;
using Robot.Layer3.Common.Activities;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Fragments;

public class FragmentStartGame : Cyvinix.Core2.Common.ActivitiesSystem.Fragment
{
	private const string MainMenuAssetPath = "Group_Start/Assets_MainMenu/Scenes/MainMenu";

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на виджет который запустит активити World.\nLink to widget which launch World activity.")]
	public LimeReferenceHelper<Widget> ActivityWorldWidgetReference
	{
		get => activityWorldWidgetReferenceHelper;
		[Obsolete("Yuzu Only")]
		set => activityWorldWidgetReferenceHelper.SyncSetWith(value);
	}

	readonly LimeReferenceHelper<Widget> activityWorldWidgetReferenceHelper;

	[Obsolete("For Yuzu only")]
	public FragmentStartGame()
	{
		activityWorldWidgetReferenceHelper = new LimeReferenceHelper<Widget>(
			this, "", ReferenceTargetPathTypeEnum.Relative, false, false);
	}

	FragmentStartGame(int fragmentLayer) : this()
	{
		Setup(fragmentLayer);
	}

	protected override void Setup(int fragmentLayer)
	{
		base.Setup(fragmentLayer);
		// The first callback adds ShowWorldLoading to a widget's Clicked and the second removes
		// it, so a widget no longer referenced should stop opening the activity.
		activityWorldWidgetReferenceHelper.Resetup(
			(widget) => { widget.Clicked += ShowWorldLoading; },
			(widget) => { widget.Clicked -= ShowWorldLoading; });
	}

	/// <summary>
	/// Static, so the click handler does not capture this fragment.
	/// </summary>
	private static void ShowWorldLoading() => ActivityManager.Instance.ShowActivity<ActivityWorldLoading>();

	public static FragmentStartGame Create()
	{
		return Node.Load<FragmentStartGame>(MainMenuAssetPath, new FragmentStartGame(50));
	}
}
