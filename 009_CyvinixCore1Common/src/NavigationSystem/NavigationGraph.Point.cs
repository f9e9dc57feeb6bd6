/*
 * Builds a point of a navigation graph from its id, group id and position.
 */
using System.Collections.Generic;
using Lime;

namespace Cyvinix.Core1.Common.NavigationSystem
{
	public partial class NavigationGraph
	{
		public partial class NavigationPoint
		{
			public NavigationPoint(string id, string groupId, Vector2 position)
			{
				Id = id;
				GroupId = groupId;
				Position = position;
				// Starts empty; each neighbour is stored paired with a float.
				Neighbours = new List<(NavigationPoint, float)>();
			}
		}
	}
}
