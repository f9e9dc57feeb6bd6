/*
 * Keeps the replica each bubble provider currently shows, plus a count of fade locks, in one
 * lazily created shared instance. SetReplica stores or updates a provider's description,
 * broadcasts it to ReplicaChanged subscribers, and drops the entry once its replica is empty. As a
 * result, SubscribeOnReplicasChanging replays only non-empty descriptions to a new subscriber.
 * Fading is a counter: each AddFadedLock hands out a FadeLockContext whose first Free decrements
 * it, and each change raises FadeChanged.
 */
using System;
using System.Collections.Generic;
using Robot.Layer3.Common.World.SpeechSystem;

namespace Robot.Layer3.Common.World.Bubbles
{
	public class BubblesManager
	{
		/// <summary>
		/// Only the first Free call releases the lock; later calls return early. For example, two
		/// AddFadedLock calls followed by three Frees on one context leave the count at 1.
		/// </summary>
		public class FadeLockContext
		{
			private bool used;
			private readonly BubblesManager bubblesManager;

			public FadeLockContext(BubblesManager bubblesManager)
			{
				this.bubblesManager = bubblesManager;
			}

			public void Free()
			{
				if (this.used)
				{
					return;
				}

				this.used = true;
				this.bubblesManager.RemoveFadedBubbles();
			}
		}

		private static readonly Lazy<BubblesManager> lazyInstance = new Lazy<BubblesManager>(() => new BubblesManager());

		public static BubblesManager Instance => lazyInstance.Value;

		private event ReplicasListChanged ReplicaChanged;

		private int fadeLockCount = 0;
		private event Action FadeChanged;

		private readonly Dictionary<IBubbleProvider, BubbleDescription> descriptions = new Dictionary<IBubbleProvider, BubbleDescription>();

		private BubblesManager()
		{
		}

		public void SubscribeOnReplicasChanging(ReplicasListChanged changed)
		{
			this.ReplicaChanged += changed;

			// The new subscriber alone receives the stored descriptions, so it can build bubbles
			// for replicas set before it subscribed.
			foreach (var pair in this.descriptions)
			{
				changed(pair.Value);
			}
		}

		public void UnsubscribeOnReplicasChanging(ReplicasListChanged changed)
			=> this.ReplicaChanged -= changed;

		public void SetReplica(IBubbleProvider bubbleProvider, ReplicaDescription replica)
		{
			if (!this.descriptions.TryGetValue(bubbleProvider, out var description))
			{
				description = new BubbleDescription(bubbleProvider, replica);
				this.descriptions.Add(bubbleProvider, description);
			}
			else
			{
				// BubbleDescription is a struct, so the changed copy must be written back into the
				// dictionary.
				description.Replica = replica;
				this.descriptions[bubbleProvider] = description;
			}

			// Subscribers are notified even for an empty replica, which is how they learn to hide
			// the bubble before the entry is dropped.
			this.ReplicaChanged?.Invoke(description);
			if (description.IsEmpty)
			{
				this.descriptions.Remove(bubbleProvider);
			}
		}

		public void SubscribeOnFadeChanging(Action onChanged)
		{
			this.FadeChanged += onChanged;
			// The event invokes every subscriber, not just the new one, so a new subscriber is
			// told the current state at once.
			this.FadeChanged?.Invoke();
		}

		public void UnsubscribeOnFadeChanging(Action onChanged)
			=> this.FadeChanged -= onChanged;

		public bool IsFaded()
			=> this.fadeLockCount > 0;

		public void AddFadedLock(ref FadeLockContext fadeLockContext)
		{
			this.fadeLockCount++;
			// The caller's variable is replaced with a new context tied to this lock. That context
			// must be freed once to undo the increment.
			fadeLockContext = new FadeLockContext(this);
			this.FadeChanged?.Invoke();
		}

		private void RemoveFadedBubbles()
		{
			this.fadeLockCount--;
			this.FadeChanged?.Invoke();
		}
	}
}
