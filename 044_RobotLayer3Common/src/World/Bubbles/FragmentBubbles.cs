/*
 * A fragment layer that owns one BubbleWidget per bubble provider. While it is appeared, it
 * listens to BubblesManager: a replica for an unknown provider loads the bubble scene asset,
 * initializes the widget and adds it as a child, and every replica is passed on through FillState.
 * Each update marks the fill helper's model as changed, so FillStateInner advances every widget's
 * state machine and unlinks those that report Hidden. A separate late-update component calls each
 * widget's Update, and any registered immediate-hide reason makes widgets skip their animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;

namespace Robot.Layer3.Common.World.Bubbles
{
	public class FragmentBubbles : Fragment
	{
		private const string AssetPath = "Group_World/Assets_Bubbles/Scenes/BubbleHolder";

		private readonly FillStateHelper fillStateHelper;
		private readonly Dictionary<IBubbleProvider, BubbleWidget> bubbles = new Dictionary<IBubbleProvider, BubbleWidget>();
		private readonly List<IBubbleProvider> bubblesToRemove = new List<IBubbleProvider>();
		/// <summary>
		/// A set of reasons keeps immediate hide on until each distinct reason has been freed.
		/// Adding the same reason twice needs only one Free.
		/// </summary>
		private readonly HashSet<object> immediateHideReasons = new HashSet<object>();

		public FragmentBubbles(int fragmentLayer)
			: base(fragmentLayer)
		{
			this.fillStateHelper = new FillStateHelper(
				false, true, false, this.FillStateInner);

			// Widget updates run in this late-update component rather than in OnUpdating.
			this.Components.Add(new PostPostLateUpdate<FragmentBubbles>(this.OnUpdatedInner));
		}

		protected override void OnUpdating(float delta)
		{
			this.fillStateHelper.ModelChanged();
			base.OnUpdating(delta);
		}

		private void OnUpdatedInner(float delta)
		{
			foreach (var pair in this.bubbles)
			{
				pair.Value.Update();
			}
		}

		public bool HasActiveBubbles()
			=> this.bubbles.Count > 0;

		public void LockImmediateHide(object reason)
		{
			this.immediateHideReasons.Add(reason);
			this.fillStateHelper.ModelChanged();
		}

		public void FreeImmediateHide(object reason)
		{
			this.immediateHideReasons.Remove(reason);
			this.fillStateHelper.ModelChanged();
		}

		protected override void OnAppeared()
		{
			// The subscription replays existing non-empty descriptions, so bubbles for replicas
			// set before the fragment appeared are created immediately.
			BubblesManager.Instance.SubscribeOnReplicasChanging(this.OnReplicaChanged);
			this.fillStateHelper.Start();
		}

		protected override void OnDisappeared()
		{
			// The fill helper is stopped before unsubscribing, so no further fill passes run while
			// the fragment is disappearing.
			this.fillStateHelper.Stop();
			BubblesManager.Instance.UnsubscribeOnReplicasChanging(this.OnReplicaChanged);
		}

		public string GetInfo()
			=> $"{nameof(FragmentBubbles)} {nameof(this.bubbles)}({this.bubbles.Count}):"
			   + $"\n\t{string.Join("\n\t", this.bubbles.Values.Select(bubble => bubble.GetInfo().Replace("\n", "\n\t")))}";

		private void FillStateInner(bool animated)
		{
			foreach (var pair in this.bubbles)
			{
				// Keys are collected first and removed afterwards, because removing from a
				// dictionary while enumerating it throws.
				if (pair.Value.UpdateStateAndIsReadyToRemove(this.immediateHideReasons.Count > 0))
				{
					this.bubblesToRemove.Add(pair.Key);
				}
			}

			foreach (var key in this.bubblesToRemove)
			{
				// Each widget is detached from the node tree before its entry is dropped, so it
				// stops being drawn and updated.
				this.bubbles[key].Unlink();
				this.bubbles.Remove(key);
			}

			if (this.bubblesToRemove.Count > 0)
			{
				this.bubblesToRemove.Clear();
			}
		}

		private void OnReplicaChanged(BubbleDescription bubbleDescription)
		{
			if (!this.bubbles.TryGetValue(bubbleDescription.BubbleProvider, out var bubbleWidget))
			{
				// A new widget starts Hidden, and its first show happens on the next fill pass.
				bubbleWidget = this.CreateBubble(bubbleDescription);
			}

			bubbleWidget.FillState(bubbleDescription.Replica);
		}

		private BubbleWidget CreateBubble(BubbleDescription bubbleDescription)
		{
			var bubbleWidget = AssetsManager.Instance.GetSimpleSync<BubbleWidget>(AssetPath).Value;
			bubbleWidget.Initialize(bubbleDescription);

			this.AddNode(bubbleWidget);
			this.bubbles.Add(bubbleDescription.BubbleProvider, bubbleWidget);
			return bubbleWidget;
		}
	}
}
