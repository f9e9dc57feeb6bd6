/*
 * Supplies Facebook sign-in tester accounts from a settings provider keyed by the nested Setting
 * enum. The default account and the tester list both read the Testers setting on every access,
 * with no local copy.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.SettingsProvider;
using CyvaNex.Common.Facebook.Authorization;
using CyvaNex.Common.Authorization;

namespace Robot.Layer4.Common.Authorization
{
	public class FacebookAuthorizationEnvironment : IFacebookAuthorizationServiceEnvironment
	{
		readonly SettingsProvider<Setting> settingsProvider;

		/// <summary>
		/// Always the first element of Testers; with an empty array this throws
		/// IndexOutOfRangeException.
		/// </summary>
		public AuthAccount DefaultTestAccount =>
			settingsProvider.GetValue<FacebookAccount[]>(Setting.Testers)[0];

		public FacebookAuthorizationEnvironment(SettingsProvider<Setting> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
		}

		IEnumerable<FacebookAccount> IFacebookAuthorizationServiceEnvironment.GetAllTesters()
		{
			// Reachable only through the interface, since it is implemented explicitly.
			return settingsProvider.GetValue<FacebookAccount[]>(Setting.Testers);
		}

		public enum Setting
		{
			Testers,
		}
	}
}
