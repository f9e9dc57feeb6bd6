using System; 
using Lime; 
using Yuzu; 
using Cyvinix.Core1.Common.Conditions; 
using Cyvinix.Core2.Common.RewardSystem;

namespace CyvaNex.Common.SafeEventSystem
{
	#if ALRAVIO_EDITOR
	[TangerineRegisterNode ( CanBeRoot = true )]
	[TangerineMenuPath( "Custom/Setup/" )]
	#endif
	public class SafeEventDescription : Frame
	{
		[YuzuMember]
		public string StoreId { get; [Obsolete( "Yuzu Only" )] set; }

		[YuzuMember]
		public int StoreValueness{ get; [Obsolete ( "Yuzu Only" )] set; }

		[YuzuMember]
		public int PurchasableSinceScoreCount { get; [Obsolete ( "Yuzu Only" )] set; } = 3000;


		[YuzuMember]
		public int MaxScoreCount { get; [Obsolete ( "Yuzu Only" )] set; } = 5000;


		[YuzuMember]
		public AvailabilityConditions AvailabilityConditions { get; [Obsolete ( "Yuzu Only" )] set; } = new ();

		[YuzuMember]
		public RewardType PurchasingReward { get; [Obsolete ( "Yuzu Only" )] set; } = new ();
	}
}
