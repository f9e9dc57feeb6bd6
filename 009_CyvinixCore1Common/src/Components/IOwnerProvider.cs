/*
 * Reports whether something is built and returns the node owning it.
 */
using Lime;

namespace Cyvinix.Core1.Common.Components;

internal interface IOwnerProvider
{
	bool IsBuilt { get; }

	Node GetOwner();
}
