namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// A context that pauses the sounds under it; Changed tells that IsPaused may have changed.
	/// </summary>
	public interface IPausableHost
	{
		SubscriptionHelper Changed { get; }
		bool IsPaused { get; }
	}
}
