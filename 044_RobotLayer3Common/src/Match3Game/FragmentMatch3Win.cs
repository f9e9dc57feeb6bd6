/*
 * A phased win fragment that keeps its environment or finds it by context search when it appears.
 * On appear it lets the environment start the final blast and watches the phased sequence,
 * reporting the first completed sequence once. When its activity is restored for discarding, it
 * plays a fade-out and then removes itself. Context searches fall through to the environment's
 * game provider. The fade-out animation and marker are editable in Tangerine through dropdown
 * lists.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Fragments;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	public class FragmentMatch3Win : InteractivePhasedFragment, ActivityManager.IStorableFragment, IContextSeeker
	{
		public interface IEnvironment
		{
			SubscriptionHelper RewardValuesChanged { get; }

			Match3GameProvider Match3GameProvider { get; }

			RewardType GetRewardType(Match3GameProvider.RewardSelectType selectType);

			void OnFinalBlastAllowed();

			void OnFirstDone();
		}

		private enum MarkerType
		{
			FadeOut
		}

		private IEnvironment environment;

		private ISubscription rewardValuesSubscription;

		private bool firstDoneReported;

		private readonly SelectAnimationsHelper<MarkerType> fadeOutSelectAnimationsHelper;

		/// <summary>
		/// Chaining to the parameterless constructor builds the fade-out helper before the
		/// environment and layer are set.
		/// </summary>
		protected FragmentMatch3Win(IEnvironment environment, int fragmentLayer)
			: this()
		{
			this.environment = environment;
			Setup(fragmentLayer);
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			// A null environment, as passed by the editor-registered subclass, is looked up from
			// this node's context. It must be resolved before OnFinalBlastAllowed is called.
			if (environment == null)
			{
				environment = new DefaultNodesContextSeeker(this).FindContext<IEnvironment>();
			}
			environment.OnFinalBlastAllowed();
			base.PhasedHelper.Subscribe(OnDoneChanged);
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			rewardValuesSubscription?.Unsubscribe();
			rewardValuesSubscription = null;
			base.PhasedHelper.Unsubscribe(OnDoneChanged);
		}

		private void OnDoneChanged()
		{
			// firstDoneReported is never reset, so OnFirstDone fires at most once per instance,
			// even across reappearances.
			if (base.PhasedHelper.IsCurrentSequenceDone && !firstDoneReported)
			{
				firstDoneReported = true;
				environment.OnFirstDone();
			}
		}

		void ActivityManager.IStorableFragment.OnStored(Activity fromActivity)
		{
		}

		void ActivityManager.IStorableFragment.OnRestored(ActivityManager.RestoreType state)
		{
			// Only a discarding restore matters here. RemoveFromActivityImmediately is scheduled
			// for when the fade-out is assuredly stopped, so removal waits for the animation.
			if (state == ActivityManager.RestoreType.Discarding)
			{
				fadeOutSelectAnimationsHelper.TryRunAnimation(MarkerType.FadeOut);
				fadeOutSelectAnimationsHelper.ScheduleAssuredStopped(RemoveFromActivityImmediately);
			}
		}

		/// <summary>
		/// The base search is tried first, and the game provider only afterwards. The provider is
		/// skipped while the environment is still unresolved. The shared analyzedObjects set
		/// prevents revisiting objects, and default is returned when neither search matches.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
		{
			C source;
			if ((source = this.BaseFindContext(predicate, analyzedObjects)) != null)
			{
				return source;
			}
			if (environment != null && ContextSeeker.AnalyzeObject(environment.Match3GameProvider, predicate, analyzedObjects, out source))
			{
				return source;
			}
			return default(C);
		}

		[Obsolete("For Yuzu only")]
		public FragmentMatch3Win()
		{
			// It maps MarkerType.FadeOut to the marker name "FadeOut".
			fadeOutSelectAnimationsHelper = new SelectAnimationsHelper<MarkerType>(this, "FadeOut", (MarkerType.FadeOut, "FadeOut"));
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListFadeOutAnimationIds")]
		public string FadeOutAnimationId
		{
			get
			{
				return fadeOutSelectAnimationsHelper.DisplayAnimationId;
			}
			set
			{
				fadeOutSelectAnimationsHelper.DisplayAnimationId = value;
			}
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor("TangerineListFadeOutMarkerIds")]
		public string FadeOutStartMarkerId
		{
			get
			{
				return fadeOutSelectAnimationsHelper.GetMarkerId(MarkerType.FadeOut);
			}
			set
			{
				fadeOutSelectAnimationsHelper.SetMarkerId(MarkerType.FadeOut, value);
			}
		}

		public IEnumerable<(string, object)> TangerineListFadeOutAnimationIds()
		{
			return fadeOutSelectAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string, object)> TangerineListFadeOutMarkerIds()
		{
			return fadeOutSelectAnimationsHelper.TangerineListMarkerIds(false);
		}
	}
}
