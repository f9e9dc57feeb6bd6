namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// A context that asks the phased animations under it to skip fast; Changed tells that
	/// IsFastSkipRequired may have changed.
	/// </summary>
	public interface IFastSkippableHost
	{
		SubscriptionHelper Changed { get; }
		bool IsFastSkipRequired { get; }
	}
}
