/*
 * Gives the dev-mode debug panel one line about the purchase manager: whether it exists and, if it
 * does, its initialization result; the other hooks do nothing.
 */
using System.Collections.Generic;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Quarenia.Purchasing;

namespace CyvaNex.Common.Quarenia
{
	public class PurchaseCheatsProvider : IDebugInfoProvider
	{
		IEnumerable<(string Caption, string Value)> IDebugInfoProvider.OnGetDebugInfos()
		{
			if (PurchaseManager.Instance == null)
			{
				yield return ("PurchaseManager", "is null");
				yield break;
			}

			yield return ("PurchaseManager", $"result {PurchaseManager.Instance.InitializationResult}");
		}

		public IEnumerable<(string Key, DebugInfoValueData Value)> OnGetValueDebugInfos()
		{
			yield break;
		}

		public void OnActivated()
		{
		}

		public void OnDeactivated()
		{
		}
	}
}
