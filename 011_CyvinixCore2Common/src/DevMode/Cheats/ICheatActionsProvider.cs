using System.Collections.Generic;
using JetBrains.Annotations;
using Cyvinix.Core1.Common.DebugCheck;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
	[UsedImplicitly]
	public interface ICheatActionsProvider
	{
		/// <summary>
		/// The sequence itself must never be null, though entries may be.
		/// </summary>
		[NotNull, ItemCanBeNull]
		IEnumerable<CheatAction> OnGetCheatActions();

		void OnHandleInput();
	}

	[UsedImplicitly]
	public interface IDebugInfoProvider
	{
		[NotNull, ItemCanBeNull]
		IEnumerable<(string, string)> OnGetDebugInfos();
	
		[NotNull, ItemCanBeNull]
		IEnumerable<(string, DebugInfoValueData)> OnGetValueDebugInfos();

		void OnActivated();
		void OnDeactivated();
	}
}
