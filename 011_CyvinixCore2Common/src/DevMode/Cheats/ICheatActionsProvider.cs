/*
 * Declares two dev-mode contracts: one supplies cheat actions and handles input, and the other
 * supplies debug entries and is told when it is activated or deactivated.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
	[UsedImplicitly]
	public interface ICheatActionsProvider
	{
		/// <summary>
		/// The sequence must not be null, but its items may be.
		/// </summary>
		[NotNull, ItemCanBeNull]
		IEnumerable<CheatAction> OnGetCheatActions();

		void OnHandleInput();
	}

	[UsedImplicitly]
	public interface IDebugInfoProvider
	{
		[NotNull, ItemCanBeNull]
		IEnumerable<(string Caption, string Value)> OnGetDebugInfos();
	
		[NotNull, ItemCanBeNull]
		IEnumerable<(string Key, DebugInfoValueData Value)> OnGetValueDebugInfos();

		void OnActivated();
		void OnDeactivated();
	}
}
