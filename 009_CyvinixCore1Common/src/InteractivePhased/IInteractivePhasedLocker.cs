/*
 * Exposes an Enabled flag together with a Changed subscription helper.
 */
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.InteractivePhased;

public interface IInteractivePhasedLocker
{
	bool Enabled { get; }

	SubscriptionHelper Changed { get; }
}
