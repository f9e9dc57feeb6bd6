/*
 * Shows the failed info of an OR list holding one AND group with only an always-true condition,
 * passing null, and expects only that the call returns without throwing.
 */
using Cyvinix.Core1.Common.Conditions;
using Xunit;

public class AvailabilityConditionsTests
{
	[Fact]
	public void FailedInfoOfPassingConditionsShowsNothing()
	{
		var conditions = new AvailabilityConditions();
		var passing = new AvailabilityConditions.AndConditions();
		passing.List.Add(new ConditionAlways());
		conditions.OrConditions.Add(passing);

		conditions.ShowAnyFailedInfoImmediately(null);
	}
}
