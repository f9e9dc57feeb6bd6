/*
 * Callbacks for a conditional reward event: claiming, progress increments, and its id.
 */
namespace CyvaNex.Common.ConditionalRewardEvent
{
	public interface IConditionalRewardEvents
	{
		void OnClaimEvent ();

		void OnIncrement (int increment);

		string ConditionalRewardEventId { get; }
	}
}
