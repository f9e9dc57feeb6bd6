/*
 * A fragment on layer 60 that plays the "Spends" animation matching the environment's spend state.
 * Its FillStateHelper is started on appear and stopped on disappear. The helper is told the model
 * changed whenever child fragments change, and it applies pending changes at the start of each
 * update.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class FragmentMatch3Prompter : Fragment
	{
		public interface IEnvironment
		{
			bool? IsSpendsAcquired();
		}

		private const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Prompter";

		private readonly IEnvironment environment;

		private readonly FillStateHelper fillStateHelper;

		private bool? activeSpendsAcquired;

		private FragmentMatch3Prompter(IEnvironment environment, int fragmentLayer)
			: base(fragmentLayer)
		{
			fillStateHelper = new FillStateHelper(false, false, false, FillStateInner);
			this.environment = environment;
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			fillStateHelper.Start();
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			fillStateHelper.Stop();
		}

		protected override void OnFragmentsChanged()
		{
			base.OnFragmentsChanged();
			fillStateHelper.ModelChanged();
		}

		protected override void OnUpdating(float delta)
		{
			// Pending model changes are applied before the base update, so the state refresh lands
			// in the same frame.
			fillStateHelper.ConsumeModelChangesIfNeeded();
			base.OnUpdating(delta);
		}

		private void FillStateInner(bool animated)
		{
			// A null result means the state is unknown, and it is skipped. activeSpendsAcquired
			// starts as null, so the first non-null value always differs and triggers the
			// animation. For example, false, false, true runs the animation with "False", skips
			// the repeated false, then runs it with "True".
			bool? spendsAcquired = environment.IsSpendsAcquired();
			if (spendsAcquired.HasValue)
			{
				if (activeSpendsAcquired != spendsAcquired)
				{
					activeSpendsAcquired = spendsAcquired;
					TryRunAnimation(spendsAcquired.ToString(), "Spends", 0.0);
				}
			}
		}

		public static FragmentMatch3Prompter Create(IEnvironment environment)
		{
			FragmentMatch3Prompter data = new FragmentMatch3Prompter(environment, 60);
			return Node.Load<FragmentMatch3Prompter>("Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Prompter", data);
		}

		[Obsolete("For Yuzu only")]
		public FragmentMatch3Prompter()
		{
		}
	}
}
