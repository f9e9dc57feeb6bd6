/*
 * A fade-out transition fragment. Create builds it on fragment layer 70 from its scene asset, and
 * OnBuilt switches it to the AddToCollection presentation mode.
 */
using Lime;
using Cyvinix.Core2.Common.ActivitiesSystem;
using System;

namespace Robot.Layer3.Common.Fragments.Transitions
{
	public class TransitionFragmentFadeOut : Fragment
	{
		const string AssetPath = "Group_Transitions/Master/FadeOutTransition";

		public TransitionFragmentFadeOut(int fragmentLayer) : base(fragmentLayer)
		{
		}

		public static TransitionFragmentFadeOut Create()
		{
			Lime.Node fragmentIns = Lime.Node.Load<TransitionFragmentFadeOut>(AssetPath, new TransitionFragmentFadeOut(70));
			return (TransitionFragmentFadeOut)fragmentIns;
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			Mode = PresentationMode.AddToCollection;
		}

		protected override void OnDidAppear()
		{
			base.OnDidAppear();
			// The fragment leaves its activity as soon as it has fully appeared, so it only lasts
			// for the fade itself.
			RemoveFromActivityImmediately();
		}

#pragma warning disable CS0612, CS0618
		[Obsolete("For Yuzu only")]
		public TransitionFragmentFadeOut()
		{
		}
#pragma warning restore CS0612, CS0618
	}
}
