/*
 * Once activated, listens to every hierarchy change in Lime's node manager. For the attached or
 * detached subtree, it calls OnRootChanged on each node and component that implements the handler
 * interface. Handlers are collected depth-first and called only after the whole walk, children
 * before their parents and each node before its components.
 */
using System;
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	public static class OnRootChangedPattern
	{
		public interface IOnRootChangedHandler
		{
			void OnRootChanged();
		}

		private static bool activated;

		/// <summary>
		/// The static flag keeps the event from being subscribed twice, which would call every
		/// handler twice per change.
		/// </summary>
		public static void Active()
		{
			if (activated)
				return;

			activated = true;
			NodeManager.GlobalHierarchyChanged += OnHierarchyChanged;
		}

		private static void OnHierarchyChanged(HierarchyChangedEventArgs e)
		{
			List<IOnRootChangedHandler> trackers = null;
			
			switch(e.Action)
			{
				case HierarchyAction.Attaching:
					RaiseRootChangedRecursive(e.Child, true, ref trackers);
					break;
					
				case HierarchyAction.Detaching:
					RaiseRootChangedRecursive(e.Child, true, ref trackers);
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		private static void RaiseRootChangedRecursive(Node node, bool rootCall, ref List<IOnRootChangedHandler> trackers)
		{
			foreach (var subNode in node.Nodes)
				RaiseRootChangedRecursive(subNode, false, ref trackers);

			RaiseRootChanged(node, ref trackers);

			foreach (NodeComponent component in node.Components)
				RaiseRootChanged(component, ref trackers);
				
			// Only the outermost call invokes the handlers, so the walk is finished before any
			// callback can change the tree.
			if (rootCall && trackers != null)
				foreach (var tracker in trackers)
					tracker.OnRootChanged();
		}

		private static void RaiseRootChanged(object obj, ref List<IOnRootChangedHandler> trackers)
		{
			if (obj is IOnRootChangedHandler tracker)
			{
				trackers ??= new();
				trackers.Add(tracker);
			}
		}
	}
}
