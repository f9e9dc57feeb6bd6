/*
 * Game root window widget that uses the diffuse shader with blending disabled.
 */
using Lime;

namespace Cyvinix.Core2.Common.GameSystem
{
	public class GameRoot : Cyvinix.Core1.Common.Widgets.CyvinixWindowWidget
	{
		public GameRoot(IWindow window) : base(window)
		{
			this.Shader = ShaderId.Diffuse;
			this.Blending = Blending.None;
		}
	}
}
