/*
 * Node extension that calls OnStopping on every node and component in a subtree that implements
 * the handler. It uses the same collect-then-invoke walk: descendants first, each node before its
 * components, and nothing is called until the whole subtree is visited.
 */
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	public static class OnStoppingPattern
	{
		public interface IOnStoppingHandler
		{
			void OnStopping();
		}

		public static void RaiseStoppingRecursive(this Node node)
		{
			List<IOnStoppingHandler> handlers = null;
			RaiseStoppingRecursive(node, true, ref handlers);
		}

		private static void RaiseStoppingRecursive(Node node, bool rootCall, ref List<IOnStoppingHandler> handlers)
		{
			foreach (var subNode in node.Nodes)
				RaiseStoppingRecursive(subNode, false, ref handlers);

			RaiseStopping(node, ref handlers);

			foreach (NodeComponent component in node.Components)
				RaiseStopping(component, ref handlers);
				
			if (rootCall && handlers != null)
				foreach (var handler in handlers)
					handler.OnStopping();
		}

		/// <summary>
		/// Public, so callers can gather handlers into their own list; the list is created only
		/// when the first handler is found.
		/// </summary>
		public static void RaiseStopping(object obj, ref List<IOnStoppingHandler> handlers)
		{
			if (obj is IOnStoppingHandler behaviour)
			{
				handlers ??= new();
				handlers.Add(behaviour);
			}
		}
	}
}
