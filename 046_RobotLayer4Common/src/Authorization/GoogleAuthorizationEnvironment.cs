/*
 * Supplies Google sign-in tester accounts from a settings provider keyed by the nested Setting
 * enum. Both interface members are explicit, so callers reach them only through
 * IGoogleAuthorizationServiceEnvironment. Each access reads the Testers setting again.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.SettingsProvider;
using CyvaNex.Common.Google.Authorization;
using CyvaNex.Common.Authorization;

namespace Robot.Layer4.Common.Authorization
{
	public class GoogleAuthorizationEnvironment : IGoogleAuthorizationServiceEnvironment
	{
		readonly SettingsProvider<Setting> settingsProvider;

		/// <summary>
		/// Returns the first tester; an empty Testers array throws IndexOutOfRangeException.
		/// </summary>
		AuthAccount IGoogleAuthorizationServiceEnvironment.DefaultTestAccount =>
			settingsProvider.GetValue<GoogleAccount[]>(Setting.Testers)[0];

		public GoogleAuthorizationEnvironment(SettingsProvider<Setting> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		IEnumerable<GoogleAccount> IGoogleAuthorizationServiceEnvironment.GetAllTesters()
		{
			// Same setting as DefaultTestAccount, so the default is always the first entry of this
			// list.
			return settingsProvider.GetValue<GoogleAccount[]>(Setting.Testers);
		}

		public enum Setting
		{
			Testers,
		}
	}
}
