/*
 * Lets an OnRender callback draw immediate-mode commands into numbered layers that interleave with
 * the widget's child nodes. During GetRenderObject the callback runs with rendering set. Each
 * SetLayer call points RendererWrapper.Current at a deferred recorder for that layer, which is
 * added once per frame to a private render chain. The children are then added to the same chain,
 * everything is collected into one pooled render object, and the presenters and chain are cleared
 * for the next frame.
 */
using System;
using Lime;

namespace Match3.Game
{
	public class LayeredContainer : Widget
	{
		private bool rendering;
		private readonly RenderChain renderChain = new RenderChain();
		/// <summary>
		/// Indexed by layer, so valid layers are 0 to 99. A presenter is created on first use of a
		/// layer and kept afterwards.
		/// </summary>
		private readonly LayerCommandsPresenter[] commandsPresenters = new LayerCommandsPresenter[100];

		public Action OnRender;

		public LayeredContainer()
		{
			Presenter = DefaultPresenter.Instance;
		}

		public void SetLayer(int layer)
		{
			// Callable only from within OnRender, while GetRenderObject has rendering set.
			if (!rendering) {
				throw new InvalidOperationException();
			}
			if (commandsPresenters[layer] == null) {
				commandsPresenters[layer] = new LayerCommandsPresenter();
			}
			var presenter = commandsPresenters[layer];
			// On first use of a layer in a frame: acquire a pooled recorder, copy this widget's
			// transform, blending and shader into it, and add the presenter at that layer. Later
			// calls in the same frame reuse it.
			if (presenter.CurrentObject == null) {
				var renderObject = RenderObjectPool<LayerCommandsRenderObject>.Acquire();
				RendererWrapper wrapper = renderObject.Renderer;
				wrapper.Transform1 = LocalToWorldTransform;
				wrapper.Blending = GlobalBlending;
				wrapper.Shader = GlobalShader;
				presenter.CurrentObject = renderObject;
				renderChain.CurrentLayer = layer;
				renderChain.Add(null, presenter);
			}
			RendererWrapper.Current = presenter.CurrentObject.Renderer;
		}

		public override void AddToRenderChain(RenderChain chain)
		{
			if (!GloballyVisible || !ClipRegionTest(chain.ClipRegion)) {
				return;
			}
			renderChain.ClipRegion = chain.ClipRegion;
			AddSelfToRenderChain(chain, Layer);
		}

		protected override bool PartialHitTest(ref HitTestArgs args)
		{
			return false;
		}

		protected override Lime.RenderObject GetRenderObject()
		{
			try {
				rendering = true;
				var previousRenderer = RendererWrapper.Current;
				// No renderer is current until the callback calls SetLayer. The previous renderer
				// is restored even if the callback throws.
				RendererWrapper.Current = null;
				try {
					OnRender?.Invoke();
				} finally {
					RendererWrapper.Current = previousRenderer;
					rendering = false;
				}
				renderChain.CurrentLayer = 0;
				foreach (Node node in Nodes) {
					node.RenderChainBuilder?.AddToRenderChain(renderChain);
				}
				var renderObject = RenderObjectPool<RenderObject>.Acquire();
				renderChain.GetRenderObjects(renderObject.Objects);
				return renderObject;
			} finally {
				// Detaches the recorders and empties the chain on every exit path, so the next
				// frame starts with no layers.
				foreach (var presenter in commandsPresenters) {
					if (presenter != null) {
						presenter.CurrentObject = null;
					}
				}
				renderChain.Clear();
			}
		}

		private class RenderObject : Lime.RenderObject
		{
			public RenderObjectList Objects = new RenderObjectList();

			protected override void OnRelease()
			{
				Objects.Clear();
			}

			public override void Render()
			{
				Renderer.PushState(
					RenderState.Blending |
					RenderState.Shader |
					RenderState.Transform1 |
					RenderState.Transform2 |
					RenderState.DepthState);
				try {
					Objects.Render();
				} finally {
					Renderer.PopState();
				}
			}
		}

		private class LayerCommandsRenderObject : Lime.RenderObject
		{
			public DeferredRendererWrapper Renderer = new DeferredRendererWrapper();

			public override void Render()
			{
				// Replays the commands recorded during OnRender onto whatever renderer is current
				// at draw time.
				Renderer.ExecuteCommands(RendererWrapper.Current);
			}

			protected override void OnRelease()
			{
				Renderer.ClearCommands();
			}
		}

		private class LayerCommandsPresenter : IPresenter
		{
			public LayerCommandsRenderObject CurrentObject;

			public Lime.RenderObject GetRenderObject(Node node)
			{
				return CurrentObject;
			}

			public virtual bool PartialHitTest(Node node, ref HitTestArgs args)
			{
				return false;
			}

			public virtual IPresenter Clone()
			{
				return (IPresenter)MemberwiseClone();
			}
		}
	}
}
