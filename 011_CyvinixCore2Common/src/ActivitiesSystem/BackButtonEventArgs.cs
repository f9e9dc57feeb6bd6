/*
 * Carries a single mutable Handled flag that whoever receives the event can set.
 */
namespace Cyvinix.Core2.Common.ActivitiesSystem
{
	public class BackButtonEventArgs
	{
		public bool Handled;
	}
}
