/*
 * A tutorial dialog fragment that serves as the host for a TutorialDialogController. Its private
 * Closing, Closed and Hidden events are exposed only through the interface. They are raised from
 * the disappearance stages: Closing when the fragment will disappear, then Closed followed by
 * Hidden once it has disappeared. Hide and Close both remove the fragment from its activity.
 * Create places it on the global tutorial dialog layer.
 */
using System;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Lime;
using Match3.Game;

namespace Robot.Layer3.Common.Match3Game
{
	public class FragmentMatch3TutorialLegacy : Fragment, ITutorialDialogHost
	{
		public const string TutorialDialogAssetPath = "Group_Match3Game/Group_Legacy/Shell/TutorialDialog";

		private readonly TutorialDialogController tutorialDialogController;

		[Obsolete("For Yuzu only")]
		public FragmentMatch3TutorialLegacy()
		{
		}

		public FragmentMatch3TutorialLegacy(int fragmentLayer)
			: base(fragmentLayer)
		{
			tutorialDialogController = new TutorialDialogController(this, this);
		}

		/// <summary>
		/// Subscribers added through the interface land on the private events, which only this
		/// class raises.
		/// </summary>
		event Action ITutorialDialogHost.Closing
		{
			add
			{
				Closing += value;
			}
			remove
			{
				Closing -= value;
			}
		}

		event Action ITutorialDialogHost.Closed
		{
			add
			{
				Closed += value;
			}
			remove
			{
				Closed -= value;
			}
		}

		event Action ITutorialDialogHost.Hidden
		{
			add
			{
				Hidden += value;
			}
			remove
			{
				Hidden -= value;
			}
		}

		private event Action Closing;

		private event Action Closed;

		private event Action Hidden;

		protected override void OnWillDisappear()
		{
			base.OnWillDisappear();
			this.Closing?.Invoke();
		}

		/// <summary>
		/// Closed is raised before Hidden, so handlers of both see the fragment already gone.
		/// </summary>
		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			this.Closed?.Invoke();
			this.Hidden?.Invoke();
		}

		void ITutorialDialogHost.Hide()
		{
			RemoveFromActivity();
		}

		void ITutorialDialogHost.Close()
		{
			RemoveFromActivity();
		}

		TutorialDialogController ITutorialDialogHost.GetController()
		{
			return tutorialDialogController;
		}

		void ITutorialDialogHost.SetLayer(int layer)
		{
			base.Layer = layer;
		}

		public static FragmentMatch3TutorialLegacy Create()
		{
			FragmentMatch3TutorialLegacy data = new FragmentMatch3TutorialLegacy(Match3GlobalEnvironment.Instance.DialogTutorialLayer);
			return Node.Load<FragmentMatch3TutorialLegacy>("Group_Match3Game/Group_Legacy/Shell/TutorialDialog", data);
		}

		/// <summary>
		/// Marking the back button handled means it never closes the tutorial.
		/// </summary>
		protected override void OnBackButtonPressed(BackButtonEventArgs eventArgs)
		{
			eventArgs.Handled = true;
		}

		bool ITutorialDialogHost.IsClosed => base.IsClosed;
	}
}
