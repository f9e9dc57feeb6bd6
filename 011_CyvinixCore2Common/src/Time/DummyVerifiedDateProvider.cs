using System;

namespace Cyvinix.Core2.Common.Time
{
	public partial class DummyVerifiedDateProvider : GameTimeManager.IVerifiedDateProvider
	{
		/// <summary>
		/// Always reports the current system time, so verification succeeds at once within the 5
		/// minute window.
		/// </summary>
		DateTimeOffset? GameTimeManager.IVerifiedDateProvider.VerifiedDate => DateTimeOffset.Now;
	}
}
