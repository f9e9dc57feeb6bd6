/*
 * Gives read-only access to a viewport's size as a Lime Vector2.
 */
using Lime;

namespace Cyvinix.Core1.Common.Camera
{
	public interface IViewportProvider
	{
		Vector2 ViewportSize { get; }
	}
}
