/*
 * Closes the generic RewardComponent over this sealed type so the Tangerine editor has a concrete
 * reward component to register; all behaviour comes from the generic base.
 */
namespace Cyvinix.Core2.Common.RewardSystem
{
	using Lime;

	[TangerineRegisterComponent]
	[TangerineMenuPath("Reward System/")]
	[TangerineTooltip(
		"[Art]\nКомпонент, принимающий и отображающий награду из Reward системы. Отображение происходит\n"
		+ "средствами EntitiesListComponent.\n\n"
		+ "Component that accepts and displays a rewards from the Reward system. Uses a EntitiesListComponent to display rewards."
	)]
	public sealed class RewardComponent : RewardComponent<Core2.Common.RewardSystem.RewardComponent>
	{
		public RewardComponent()
		{
		}
	}
}
