/*
 * Decides whether a node is part of the running game and tells nodes and components when that may
 * have changed. Entities report their own flag; other nodes count as in game when they have a
 * manager and their parent chain is in game.
 */
using System.Diagnostics.CodeAnalysis;
using Lime;

namespace Cyvinix.Core1.Common.CitronLifeCycle
{
	public static class IsInGamePattern
	{
		[SuppressMessage("ReSharper", "StaticMemberInGenericType")]
		public interface Entity
		{
			bool IsInGame { get; }

			void OnInGameChanged();
		}

		/// <summary>
		/// Children are notified before the node itself, and the node before its components, so
		/// each entity sees its subtree already updated.
		/// </summary>
		public static void NotifyInGameChangedRecursively(this Node node)
		{
			foreach (var i in node.Nodes)
			{
				NotifyInGameChangedRecursively(i);
			}

			if (node is Entity entity)
			{
				entity.OnInGameChanged();
			}

			foreach (var i in node.Components)
			{
				if (i is Entity nodeComponentEntity)
				{
					nodeComponentEntity.OnInGameChanged();
				}
			}
		}

		/// <summary>
		/// preventRecursion lets an entity's own IsInGame use the manager and parent check instead
		/// of calling itself; ancestors are still checked through their own entity flags.
		/// </summary>
		public static bool IsInGame(this Node node, bool preventRecursion = false)
		{
			if (node is Entity entity && !preventRecursion)
			{
				return entity.IsInGame;
			}

			return node.Manager != null && (node.Parent == null || IsInGame(node.Parent));
		}
	}
}
