/*
 * Widget that adds another frame to the render chain at its own place. After the first update the
 * frame's ClipChildren stays NoRender, and the proxy unlinks itself once the frame leaves the
 * root.
 */
using Lime;

namespace Match3.Game
{
	public class RenderProxyWidget : Widget, IUpdatableNode
	{
		private Frame origin;

		private Node root;

		private bool hackApplied;

		public RenderProxyWidget(Frame origin, Node root)
		{
			this.root = root;
			this.origin = origin;
			base.Components.Add(new UpdatableNodeBehavior());
		}

		public virtual void OnUpdate(float delta)
		{
			if (!hackApplied)
			{
				origin.ClipChildren = ClipMethod.NoRender;
				hackApplied = true;
			}
		}

		public override void AddToRenderChain(RenderChain chain)
		{
			if (origin.IsDescendantOf(root))
			{
				if (hackApplied)
				{
					// Clipping is lifted only while the frame is added to this chain, then set
					// back.
					origin.ClipChildren = ClipMethod.None;
					origin.AddToRenderChain(chain);
					origin.ClipChildren = ClipMethod.NoRender;
				}
			}
			else
			{
				Unlink();
			}
		}
	}
}
