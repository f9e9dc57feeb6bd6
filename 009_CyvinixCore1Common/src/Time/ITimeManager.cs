using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Time
{
	/// <summary>
	/// The game's clock: frame time, session and total times, the current date and the anti-cheat
	/// deltas measured against a stored mark.
	/// </summary>
	public interface ITimeManager
	{
		SubscriptionHelper VerificationChanged { get; }
		bool IsVerified { get; }
		double TotalInGameTime { get; }
		double TotalRealTime { get; }
		double FrameTime { get; }
		double SessionInGameTime { get; }
		double SessionRealTime { get; }
		DateTimeOffset Now { get; }
		DateTimeOffset SystemNow { get; }
		DateTimeOffset VerifiedNow { get; }
		event Action TimeTicked;
		double CalcAndStoreAntiCheatPositiveDeltaTime(ref double? stored);
		double CalcAndStoreAntiCheatNegativeDeltaTime(ref double? stored);
		double GetAntiCheatPositiveOverheadTime(double? stored);
		double GetAntiCheatNegativeOverheadTime(double? stored);
		void OnAttached();
		void OnDetached();
	}
}
