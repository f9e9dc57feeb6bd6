using System;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Yuzu;

namespace Cyvinix.Core1.Common.Conditions
{
	/// <summary>
	/// Ready-made condition that can be used in a skin or scene.
	/// </summary>
	/// <remarks>Inheritors must override <see cref="Subscribe(out IConditionSubscription, Action, IContextSeeker)"/>.</remarks>
	public class AvailabilityConditionBase
	{
		/// <remarks>Called from main thread only.</remarks>
		public virtual void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// The base has no subscription of its own, so subscribing to a plain instance always
			// throws; only subclasses that override this can be used.
			throw new InvalidOperationException();
		}
	}
}
