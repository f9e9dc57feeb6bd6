/*
 * Ties an analytics call to the owning widget's in-game state: the constructor builds a
 * FillStateHelper with the update-window-opened tracker as a callback, and owner changes start or
 * stop it.
 */
using Lime;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;


namespace Cyvinix.Solvelix.Common.Analytics
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes (typeof (Widget))]
	[TangerineMenuPath ("Solvelix/")]
	[TangerineTooltip (
		"Компонент, отправляющий аналитическое событие о первом показе окна загрузки ресурсов.\n" +
		"Component that dispatches an analytic event about first opening bundles update window.")]
	public class AnalyticsEventUpdateWindowShowedComponent : CitronComponent<AnalyticsEventUpdateWindowShowedComponent>
	{
		readonly FillStateHelper fillStateHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			// A null Owner makes the comparison false, so detaching the component also stops the
			// helper.
			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}	
		}
		
		public AnalyticsEventUpdateWindowShowedComponent() : base ()
		{
			// The helper is built once and readonly, so every later start and stop reuses the same
			// instance.
			fillStateHelper = new FillStateHelper (
				false, true, false, null,
				SolvelixAnalytics.Instance.TryTrackUpdateWindowOpenedEvent, 
				null, null);
		}
	}
}
