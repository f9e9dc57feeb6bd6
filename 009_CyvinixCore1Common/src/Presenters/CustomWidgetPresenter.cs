/*
 * Presents a separate widget as if it were attached to the presented node. Subclasses supply the
 * widget and a local transform. Each GetRenderObject call places that widget in world space and
 * collects its render objects through a private, reused chain. It then hands them to a pooled
 * render object that draws them in order.
 */
using Lime;

namespace Cyvinix.Core1.Common.Presenters
{
	public abstract class CustomWidgetPresenter : IPresenter
	{
		private readonly RenderChain renderChain = new RenderChain();

		protected abstract (Widget node, Transform2 transform2) GetCustomToPresentWidget(Node node);

		public Lime.RenderObject GetRenderObject(Node node)
		{
			var widget = node.AsWidget;
			var customNodeData = GetCustomToPresentWidget(node);
			// Returns no render object when there is nothing to show or the node is not a widget.
			if (customNodeData.node == null || widget == null)
			{
				return null;
			}

			var renderObjectList = new RenderObjectList();

			// The local offset (scale, rotation given in degrees, translation) is applied first,
			// then the node's world transform. The result is written into the custom widget's
			// position, rotation and scale, so every call changes that widget.
			var parentMatrix = Matrix32.Transformation(Vector2.Zero, customNodeData.transform2.Scale, customNodeData.transform2.Rotation * Mathf.DegToRad, customNodeData.transform2.Translation) * widget.LocalToWorldTransform;
			var transform = parentMatrix.ToTransform2();

			customNodeData.node.Position = transform.Translation;
			customNodeData.node.Rotation = transform.Rotation;
			customNodeData.node.Scale = transform.Scale;
			customNodeData.node.RenderChainBuilder.AddToRenderChain(renderChain);
			renderChain.GetRenderObjects(renderObjectList);

			// The chain is reused across calls, so it is emptied once its objects are collected.
			renderChain.Clear();
			var renderObject = RenderObjectPool<RenderObject>.Acquire();
			renderObject.CaptureRenderState(customNodeData.node);
			renderObject.Init(renderObjectList);
			return renderObject;
		}

		public abstract bool PartialHitTest(Node node, ref HitTestArgs args);

		private class RenderObject : WidgetRenderObject
		{
			private RenderObjectList renderObjectList;

			public void Init(RenderObjectList renderObjectList)
			{
				this.renderObjectList = renderObjectList;
			}

			public override void Render()
			{
				PrepareRenderState();
				renderObjectList.Render();
			}

			/// <summary>
			/// Empties the collected list when the pooled object is released.
			/// </summary>
			protected override void OnRelease()
			{
				renderObjectList.Clear();
				base.OnRelease();
			}
		}
	}
}
