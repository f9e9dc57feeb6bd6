/*
 * Adds a dev-mode cheat that asks for the review popup, offered only when the rate-app manager
 * exists at the time the actions are listed.
 */
using System.Collections.Generic;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Quarenia.RateApp;

namespace CyvaNex.Common.Quarenia
{
	public class RateAppCheatsProvider : ICheatActionsProvider
	{
		IEnumerable<CheatAction> ICheatActionsProvider.OnGetCheatActions()
		{
			if (RateAppManager.Instance == null)
			{
				yield break;
			}

			yield return new CheatAction(new[] { "Quarenia" }, "Check review", () =>
			{
				RateAppManager.Instance.RequestReviewPopup();
			});
		}

		void ICheatActionsProvider.OnHandleInput()
		{
		}
	}
}
