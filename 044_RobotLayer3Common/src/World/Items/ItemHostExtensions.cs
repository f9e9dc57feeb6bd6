/*
 * Returns the nearest node that is an IItemHost, checking the given node first and then its
 * parents, or null if none is.
 */
using JetBrains.Annotations;
using Lime;

namespace Robot.Layer3.Common.World.Items
{
	public static class ItemHostExtensions
	{
		[CanBeNull]
		public static IItemHost FindItemHostFor([NotNull] Node findFrom)
		{
			for (var origin = findFrom; origin != null; origin = origin.Parent)
				if (origin is IItemHost itemHost)
					return itemHost;
			
			return null;
		}
	}
}
