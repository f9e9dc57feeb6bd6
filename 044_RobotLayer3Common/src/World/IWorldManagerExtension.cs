/*
 * Maps a world path to an id, and optionally supplies camera start position and zoom.
 */
using Cyvinix.Core1.Common.Camera;
using Lime;

namespace Robot.Layer3.Common.World
{
	public interface IWorldManagerExtension
	{
		int CalcIdForWorldPath(string worldPath);

		bool TryGetCameraStartParams(out Vector2 position, out float zoom, Camera camera);
	}
}
