/*
 * Fade-in transition fragment on layer 70. Show loads the scene, adds it to the activity as a
 * dependent fragment, and yields null until its visibility state reaches ToBeShown, so a caller
 * stepping the enumerator waits for that state. OnBuilt forces the always-full presentation mode.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.Fragments.Transitions;

public class TransitionFragmentFadeIn : Cyvinix.Core2.Common.ActivitiesSystem.Fragment
{
	private const string AssetPath = "Group_Transitions/Master/FadeInTransition";

	public TransitionFragmentFadeIn(int fragmentLayer) : base(fragmentLayer)
	{
	}

	[Obsolete("For Yuzu only")]
	public TransitionFragmentFadeIn()
	{
	}

	public static IEnumerator<object> Show(Activity activity)
	{
		var fragment = Node.Load<TransitionFragmentFadeIn>(AssetPath, new TransitionFragmentFadeIn(70));
		activity.AddFragment(fragment, Activity.AddMode.Normal, BehaviourType.Dependent);
		while (fragment.VisibilityState != Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState.ToBeShown)
		{
			yield return null;
		}
	}
	
	protected override void OnBuilt()
	{
		base.OnBuilt();
		Mode = PresentationMode.AlwaysFull;
	}
}
