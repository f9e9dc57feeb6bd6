/*
 * Fragment with no scene that carries a WorldMenuModeComponent asking for the "Full" mode,
 * interactable, so when FragmentWorldMenu picks it the menu shows Full in its Default state.
 */
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Fragments;

public class FragmentWorldMenuRetainer : Cyvinix.Core2.Common.ActivitiesSystem.Fragment
{
	public FragmentWorldMenuRetainer(int fragmentLayer):base(fragmentLayer)
	{
		var component = new FragmentWorldMenu.WorldMenuModeComponent()
		{
			IsInteractable = true,
			Mode = "Full"
		};
		Components.Add(component);
	}
}
