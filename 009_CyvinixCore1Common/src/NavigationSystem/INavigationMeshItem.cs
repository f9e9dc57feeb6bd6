using System.Collections.Generic;

namespace Cyvinix.Core1.Common.NavigationSystem
{
	/// <summary>
	/// A widget of a navigation mesh that holds navigation points.
	/// </summary>
	public interface INavigationMeshItem
	{
		IEnumerable<NavigationPointWidget> EnumerateNavigationPointWidgets();
		bool IsSiblingConnectionsAllowed();
	}
}
