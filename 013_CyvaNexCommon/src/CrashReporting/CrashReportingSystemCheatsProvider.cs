/*
 * Supplies three cheat actions under one "Quarenia" group for testing crash reporting. The first
 * logs an error, which goes through the log handler set up in CrashReporting. The second calls
 * ForceCrash, and the third throws an unhandled exception.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core2.Common.DevMode.Cheats;
using Quarenia.CrashReporting;

namespace CyvaNex.Common.CrashReporting
{
	public class CrashReportingSystemCheatsProvider : ICheatActionsProvider
	{
		IEnumerable<CheatAction> ICheatActionsProvider.OnGetCheatActions()
		{
			yield return
				new CheatAction(
					new[] {"Quarenia"},
					"Crash Log.Error",
					() => { Log.Instance.Error("CheatAction: Crash Log.Error()"); }
				);

			yield return
				new CheatAction(
					new[] {"Quarenia"},
					"Crash ForceCrash",
					() => { CrashReportingSystem.Instance.ForceCrash(); }
				);

			yield return
				new CheatAction(
					new[] {"Quarenia"},
					"Crash UnhandledException",
					() =>
					{
						// Integer division of a variable holding zero throws DivideByZeroException
						// at run time. A constant divisor would instead be rejected at compile
						// time.
						var divisionByZero = 0;
						// ReSharper disable once RedundantAssignment
						divisionByZero /= divisionByZero;
					}
				);
		}

		void ICheatActionsProvider.OnHandleInput()
		{
		}
	}
}
