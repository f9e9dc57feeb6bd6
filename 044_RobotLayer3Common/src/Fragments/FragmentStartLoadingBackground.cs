/*
 * Background fragment for the start loading screen, loaded from its scene on layer 50.
 * HideBackgroundTask returns the close animation as an enumerator, so a caller can step it as a
 * task and wait for the background to finish hiding.
 */
using System;
using System.Collections.Generic;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.Fragments;

public class FragmentStartLoadingBackground : Cyvinix.Core2.Common.ActivitiesSystem.Fragment
{
	const string MainLoadingBackgroundAssetPath =
		"Group_Start/Assets_MainLoading/Scenes/MainLoadingBackground";

	FragmentStartLoadingBackground(int fragmentLayer) : base(fragmentLayer)
	{
	}

	[Obsolete("For Yuzu only")]
	public FragmentStartLoadingBackground()
	{
	}

	public static FragmentStartLoadingBackground Create()
	{
		return Node.Load<FragmentStartLoadingBackground>(
			MainLoadingBackgroundAssetPath, new FragmentStartLoadingBackground(50));
	}

	public IEnumerator<object> HideBackgroundTask()
	{
		return OnStartCloseAnimation();
	}
}
