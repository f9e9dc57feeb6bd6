/*
 * Defines an empty marker type that identifies the Match3 manager as a reward consumer.
 */
using Cyvinix.Core2.Common.RewardSystem;

namespace Robot.Layer3.Common.Match3Game {
	public class Match3GameRewardConsumers {
		public class Match3ManagerConsumerId : IRewardConsumerId {
		}
	}
}
