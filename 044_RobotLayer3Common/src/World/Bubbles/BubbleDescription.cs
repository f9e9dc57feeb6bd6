/*
 * Pairs a bubble provider with the replica it currently shows. Replica is a mutable field, so a
 * stored copy can be updated and written back, and the description counts as empty exactly when
 * its replica is empty.
 */
using Robot.Layer3.Common.World.SpeechSystem;

namespace Robot.Layer3.Common.World.Bubbles
{
	public struct BubbleDescription
	{
		public readonly IBubbleProvider BubbleProvider;
		public ReplicaDescription Replica;
		public bool IsEmpty => this.Replica.IsEmpty();

		public BubbleDescription(IBubbleProvider bubbleProvider, ReplicaDescription replica)
		{
			this.BubbleProvider = bubbleProvider;
			this.Replica = replica;
		}
	}
}
