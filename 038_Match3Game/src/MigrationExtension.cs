/*
 * Extension helpers for setting renderer state from a widget, attaching render-time callbacks, and
 * hit-testing screen points. Callbacks are presenters pushed onto the widget's compound presenter
 * and are removed by matching the same delegate.
 */
using System;
using Lime;

namespace Match3.Game
{
	public static class MigrationExtension
	{
		public static void PrepareRendererState(this Widget widget)
		{
			RendererWrapper.Current.Transform1 = widget.LocalToWorldTransform;
			RendererWrapper.Current.Blending = widget.GlobalBlending;
			RendererWrapper.Current.Shader = widget.GlobalShader;
		}

		public static void AddEventOnRendered(this Widget widget, Action action)
		{
			widget.CompoundPresenter.Push(new OnRenderedPresenter(widget, action));
		}

		public static void RemoveEventOnRendered(this Widget widget, Action action)
		{
			// Matches by delegate equality and removes only the first match, so an action added
			// twice stays once.
			var index = widget.CompoundPresenter.FindIndex(p => p is OnRenderedPresenter onRenderedPresenter && onRenderedPresenter.Action == action);
			if (index >= 0)
			{
				widget.CompoundPresenter.RemoveAt(index);
			}
		}

		public static bool NewHitTest(this Node node, Vector2 point)
		{
			var n = WidgetContext.Current.GetNodeByScreenPoint(point);
			// False when another node is hit on top of this one, even if the point lies inside it.
			return n != null && (n == node || n.DescendantOf(node));
		}
		
		public static Node GetNodeByScreenPoint(this WidgetContext context, Vector2 point)
		{
			var args = new HitTestArgs(point);
			// Null means nothing under the point accepted the hit.
			if (!context.Root.LocalHitTest(ref args))
			{
				return null;
			}

			return args.Node;
		}

		public static Vector2 CalcPositionInWidgetSpace(this Widget widget, Vector2 position)
		{
			// Inverts the accumulated local-to-world transform to map a world position into widget
			// space.
			return widget.LocalToWorldTransform.CalcInversed().TransformVector(position);
		}

		private class OnRenderedPresenter : CustomPresenter
		{
			private readonly Widget widget;
			public readonly Action Action;

			public OnRenderedPresenter(Widget widget, Action action)
			{
				this.widget = widget;
				Action = action;
			}

			public override void Render(Node node)
			{
				// Applies the widget's world transform, blending and shader first, so the callback
				// draws in the widget's space.
				widget.PrepareRendererState();
				Action?.Invoke();
			}

			public override bool PartialHitTest(Node node, ref HitTestArgs args)
			{
				// Returning false keeps this presenter from claiming hits.
				return false;
			}
		}
	}
}
