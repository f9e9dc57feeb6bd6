/*
 * Supplies Apple sign-in tester accounts from a settings provider keyed by the nested Setting
 * enum. Both the default account and the full list read the Testers setting again on each access;
 * nothing is stored here.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.SettingsProvider;
using CyvaNex.Common.Apple.Authorization;
using CyvaNex.Common.Authorization;

namespace Robot.Layer4.Common.Authorization
{
	public class AppleAuthorizationEnvironment : IAuthorizationServiceEnvironment
	{
		readonly SettingsProvider<Setting> settingsProvider;

		/// <summary>
		/// Takes the first configured tester; an empty Testers array makes this throw
		/// IndexOutOfRangeException.
		/// </summary>
		public AuthAccount DefaultTestAccount =>
			settingsProvider.GetValue<AppleAccount[]>(Setting.Testers)[0];

		public AppleAuthorizationEnvironment(SettingsProvider<Setting> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		IEnumerable<AppleAccount> IAuthorizationServiceEnvironment.GetAllTesters()
		{
			// Returns the array as the provider gives it, typed as an enumerable for the
			// interface.
			return settingsProvider.GetValue<AppleAccount[]>(Setting.Testers);
		}

		public enum Setting
		{
			Testers,
		}
	}
}
