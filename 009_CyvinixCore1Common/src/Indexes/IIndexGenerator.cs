/*
 * Subscribe returns a subscription reading a nullable long index, optionally with time left, and
 * takes an onChanged callback and an optional context seeker.
 */
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.Indexes;

public delegate long? OnGetIndexDelegate(out System.TimeSpan? leftTime);

public interface IIndexGeneratorSubscription : ISubscription
{
	long? GetIndex();

	long? GetIndex(out System.TimeSpan? leftTime);
}

public interface IIndexGenerator
{
	void Subscribe(out IIndexGeneratorSubscription subscription, System.Action onChanged, IContextSeeker? contextSeeker = null);
}
