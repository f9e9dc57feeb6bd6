using System;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core2.Common.Time
{
	public partial class DummyVerifiedDateProvider : GameTimeManager.IVerifiedDateProvider
	{
		/// <summary>
		/// Always reports the current system time, so verification succeeds at once within the 5
		/// minute window.
		/// </summary>
		DateTimeOffset? GameTimeManager.IVerifiedDateProvider.VerifiedDate => DateTimeOffset.Now;

		/// <summary>
		/// The system time needs no verification, so nothing is ever notified.
		/// </summary>
		SubscriptionHelper GameTimeManager.IVerifiedDateProvider.Changed { get; } =
			new BasicSubscriptionHelper("Changed@DummyVerifiedDateProvider");
	}
}
