/*
 * Contract for a FlyableEntityComponent target: position lookup in a widget's space, plus
 * lifecycle callbacks.
 */
using Lime;

namespace Cyvinix.Core1.Common.FlyableEntity;

public interface IFlyableEntityTarget
{
	bool TryGetPositionInSpaceOf(Widget space, out Vector2 position);

	void OnComponentOwnerChanged(FlyableEntityComponent owner);

	void OnOwnerChanged();

	void OnBuilt();

	void OnInGameOwnerChanged();
}
