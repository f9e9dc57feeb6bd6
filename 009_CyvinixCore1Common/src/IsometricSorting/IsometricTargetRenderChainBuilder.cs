/*
 * Wraps a render chain builder so that its widget takes part in isometric sorting. When sorting
 * applies and the widget is not culled, AddToRenderChain registers the wrapped member with the
 * global isometric host. If the host accepts it, the member is prepared from the provider's
 * values. On that path the wrapped builder itself is reached only through
 * AddToIsometricRenderChain. The provider supplies the widget, the footprint settings and the
 * culling decision, and nested presenters draw debug overlays for recalculated members and for
 * conflicts.
 */
using Lime;
using Cyvinix.Core1.Common.Utils;

namespace Cyvinix.Core1.Common.IsometricSorting
{
	public class IsometricTargetRenderChainBuilder
		: IRenderChainBuilder, IIsometricChainable
	{
		private readonly IRenderChainBuilder targetBuilder;

		private readonly IIsometricTargetProvider provider;

		private readonly IsometricMember isometricMember;

		/// <summary>
		/// Draws the overlays on the target's layer, or on layer 99 when the wrapped builder is not
		/// a Node. The finally block restores the chain's layer even if adding fails, so later
		/// items keep their own layer.
		/// </summary>
		public virtual void AddDebugToIsometricRenderChain(RenderChain chain, bool isDirty, byte undefinedSortingType)
		{
			var lastLayer = chain.CurrentLayer;
			try
			{
				chain.CurrentLayer = (targetBuilder as Node)?.Layer ?? 99;
				if (undefinedSortingType != 0)
				{
					chain.Add(
						provider.GetTargetWidget(),
						new UndefinedSortingDebugPresenter(undefinedSortingType)
					);
				}
				chain.Add(provider.GetTargetWidget(), new IsometricDebugInfoPresenter(provider, null));
				if (isDirty)
				{
					chain.Add(provider.GetTargetWidget(), new RecalculatedDebugPresenter());
				}
			}
			finally
			{
				chain.CurrentLayer = lastLayer;
			}
		}

		public IsometricTargetRenderChainBuilder(
			IRenderChainBuilder targetBuilder,
			IIsometricTargetProvider provider)
		{
			this.targetBuilder = targetBuilder;
			this.provider = provider;
			isometricMember = new IsometricMember(this);
		}

		public virtual void AddToRenderChain(RenderChain chain)
		{
			// Members whose sorting is ignored skip the host and go into the chain in normal
			// order.
			if (provider.IsIsometricSortingIgnored())
			{
				AddToIsometricRenderChain(chain);
				return;
			}
			if (provider.IsSkipByCulling(chain))
			{
				return;
			}
			// Prepare runs only when AddMember returns true, with the frame version, dependency
			// dictionary and optional fixation inverse that the host hands back.
			if (
				IsometricHost.Global.Instance.AddMember(
					isometricMember,
					chain,
					out var hostFrameVersion,
					out var hostDependency,
					out var fixationLocalToWorldTransformInverse))
			{
				isometricMember.Prepare(
					hostFrameVersion,
					hostDependency,
					fixationLocalToWorldTransformInverse,
					provider.GetTargetWidget(),
					provider.IsIntersectionBBoxWidthByWidget(),
					provider.GetHeightAboveFloor(),
					provider.GetLeftOrthPadding(),
					provider.GetRightOrthPadding(),
					provider.GetFootingOffset());
			}
		}

		public void AddToIsometricRenderChain(RenderChain chain)
		{
			targetBuilder.AddToRenderChain(chain);
		}

		/// <summary>
		/// The clone wraps newOwner as its builder. A provider that was the wrapped builder itself
		/// is replaced by newOwner, which must then implement IIsometricTargetProvider; any other
		/// provider is shared between the two.
		/// </summary>
		public virtual IRenderChainBuilder Clone(Node newOwner)
		{
			return new IsometricTargetRenderChainBuilder(
				newOwner,
				provider == targetBuilder ? (IIsometricTargetProvider)newOwner : provider);
		}

		/// <summary>
		/// Overlay for members that were dirty this frame: a 2-pixel red outline over the widget's
		/// size.
		/// </summary>
		private class RecalculatedDebugPresenter : IPresenter
		{
			public RenderObject GetRenderObject(Node node)
			{
				var widget = node.AsWidget;
				var renderObject = new RenderObjectWrapper(widget.Size);
				renderObject.CaptureRenderState(widget);
				return renderObject;
			}

			public bool PartialHitTest(Node node, ref HitTestArgs args)
			{
				return false;
			}

			public IPresenter Clone()
			{
				return (RecalculatedDebugPresenter)MemberwiseClone();
			}

			private class RenderObjectWrapper : WidgetRenderObject
			{
				private readonly Vector2 size;

				public RenderObjectWrapper(Vector2 size)
				{
					this.size = size;
				}

				public override void Render()
				{
					PrepareRenderState();
					Renderer.DrawRectOutline(
						Vector2.Zero,
						size,
						Color4.Red,
						2f);
				}
			}
		}

		public interface IIsometricTargetProvider
		{
			bool IsSkipByCulling(RenderChain renderChain);

			Widget GetTargetWidget();

			float GetHeightAboveFloor();

			float GetLeftOrthPadding();

			float GetRightOrthPadding();

			Vector2 GetFootingOffset();

			bool IsIntersectionBBoxWidthByWidget();

			bool IsIsometricSortingIgnored();
		}

		/// <summary>
		/// Overlay for conflicting sort orders: type 1 is red and any other type green, drawn as a
		/// translucent fill plus a 4-pixel outline.
		/// </summary>
		private class UndefinedSortingDebugPresenter : IPresenter
		{
			private byte type;

			public UndefinedSortingDebugPresenter(byte type)
			{
				this.type = type;
			}

			public RenderObject GetRenderObject(Node node)
			{
				var widget = node.AsWidget;
				var renderObject = new RenderObjectWrapper(type, widget.Size);
				renderObject.CaptureRenderState(widget);
				return renderObject;
			}

			public bool PartialHitTest(Node node, ref HitTestArgs args)
			{
				return false;
			}

			public IPresenter Clone()
			{
				return (UndefinedSortingDebugPresenter)MemberwiseClone();
			}

			private class RenderObjectWrapper : WidgetRenderObject
			{
				private byte type;

				private readonly Vector2 size;

				public RenderObjectWrapper(byte type, Vector2 size)
				{
					this.type = type;
					this.size = size;
				}

				public override void Render()
				{
					PrepareRenderState();
					var color = type == 1 ? Color4.Red : Color4.Green;
					Renderer.DrawRect(Vector2.Zero, size, color.Transparentify(0.85f));
					Renderer.DrawRectOutline(
						Vector2.Zero,
						size,
						color,
						4f);
				}
			}
		}
	}
}
