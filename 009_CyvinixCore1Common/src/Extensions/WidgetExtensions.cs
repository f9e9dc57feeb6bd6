using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Assets;
using Lime;
using Exception = System.Exception;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class WidgetExtensions
	{
		/// <summary>
		/// A component that stops asset preloading from going below its owner.
		/// </summary>
		public interface IAssetsPreloadSuppressor
		{
		}

		/// <summary>
		/// Gathers, on the calling thread, the preload steps of the node and its descendants: each
		/// step builds the animators of an animation that are not built yet. A node holding an
		/// IAssetsPreloadSuppressor is left out together with its subtree.
		/// </summary>
		public static List<Action> EnumeratePreloadAssetsThreadSafe(this Node node)
		{
			var actions = new List<Action>();
			Gather(node, actions);
			return actions;
		}

		/// <summary>
		/// The outermost widget above this node, or the node itself when it is a widget with no
		/// widget above it.
		/// </summary>
		public static Widget FindTopmostParentWidget(this Node node)
		{
			var result = node as Widget;
			for (var parent = node?.Parent; parent != null; parent = parent.Parent)
			{
				result = parent as Widget ?? result;
			}
			return result;
		}

		/// <summary>
		/// Whether a point can be carried into the space of this widget or 3D node: its transform to
		/// the world must be invertible (no axis scaled to zero).
		/// </summary>
		public static bool IsTransitionToThisSpaceCalculatabe(this Node node)
		{
			if (node is Widget widget)
			{
				return widget.LocalToWorldTransform.CalcDeterminant() != 0;
			}
			if (node is Node3D node3D)
			{
				var m = node3D.GlobalTransform;
				return m.M11 * (m.M22 * m.M33 - m.M23 * m.M32) - m.M12 * (m.M21 * m.M33 - m.M23 * m.M31)
					+ m.M13 * (m.M21 * m.M32 - m.M22 * m.M31) != 0;
			}
			return false;
		}

		/// <summary>
		/// The transform from the widget's space to that of space; false when space can't be entered.
		/// </summary>
		public static bool TryCalcTransitionToSpaceOf(this Widget widget, Widget space, out Matrix32 transition)
		{
			var ok = space != null && space.IsTransitionToThisSpaceCalculatabe();
			transition = ok ? widget.CalcTransitionToSpaceOf(space) : Matrix32.Identity;
			return ok;
		}

		/// <summary>
		/// The widget's position in the space of parent; false when that space can't be entered.
		/// </summary>
		public static bool TryCalcPositionInSpaceOf(this Widget widget, Widget parent, out Vector2 position)
		{
			var ok = parent != null && parent.IsTransitionToThisSpaceCalculatabe();
			position = ok ? widget.CalcPositionInSpaceOf(parent) : Vector2.Zero;
			return ok;
		}

		/// <summary>
		/// Finds a descendant of type T by id, going only through the nodes that pass the predicate:
		/// a node that fails it is left out together with its subtree.
		/// </summary>
		public static T TryFind<T>(this Node node, string id, Func<Node, bool> predicate) where T : Node
		{
			foreach (var child in node.Nodes)
			{
				if (!predicate(child))
				{
					continue;
				}
				var found = child.Id == id ? child as T : null;
				if ((found ??= child.TryFind<T>(id, predicate)) != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Loads the scene at the path, through the assets cache unless cache is false; a scene the
		/// bundle lacks loads uncached, as the blank placeholder of the asked type that the engine
		/// gives for it. No path or a scene that can't be loaded gives null and a warning.
		/// </summary>
		public static T LoadOrDefault<T>(this string path, Func<T> factory = null, bool cache = true) where T : Node
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}
			try
			{
				return cache && AssetBundle.Current.FileExists(path)
					? AssetsManager.Instance.GetSimpleSync(path, AssetsManager.PreloadAssetsType.None, AssetsManager.CachePolicy.Mutable, factory).Value
					: Node.Load<T>(path, factory?.Invoke());
			}
			catch (Exception e)
			{
				Log.Instance.Warning($"Can't load '{path}': {e.Message}");
				return null;
			}
		}

		private static void Gather(Node node, List<Action> actions)
		{
			if (node.Components.OfType<IAssetsPreloadSuppressor>().Any())
			{
				return;
			}
			foreach (var animation in node.Animations)
			{
				if (!animation.IsLegacy && !animation.AnimationEngine.AreEffectiveAnimatorsValid(animation))
				{
					var a = animation;
					actions.Add(() => a.AnimationEngine.BuildEffectiveAnimators(a));
				}
			}
			foreach (var child in node.Nodes)
			{
				Gather(child, actions);
			}
		}
	}
}
