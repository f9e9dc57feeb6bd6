/*
 * Lets an object add itself, or debug output, to an isometric render chain.
 */
using Lime;

namespace Cyvinix.Core1.Common.IsometricSorting;

public interface IIsometricChainable
{
	public void AddToIsometricRenderChain(RenderChain chain);
	public void AddDebugToIsometricRenderChain(RenderChain chain, bool isDirty, byte undefinedSortingType);
}
