/*
 * Holds the terms-of-use window's config name and fallback value for the GDPR manager, set once at
 * construction.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core2.Common.IntentSystem;
using Cyvinix.Core2.Common.RewardSystem;
using Cyvinix.Core2.Common.TransitionalView;
using CyvaNex.Common.Authorization;
using CyvaNex.Common.GDPR;
using CyvaNex.Common.WinStreakEvent;
using Robot.Layer3.Common;
using Robot.Layer3.Common.LogicPresets;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using static Cyvinix.Core2.Common.IntentSystem.IntentManager;

namespace Robot.Layer4.Common
{
	public class GdprManagerEnvironment : IGdprManagerEnvironment
	{
		/// <summary>
		/// The path is stored as ConfigName and the layer as Fallback.
		/// </summary>
		public (string ConfigName, int Fallback) TermsOfUseWindowInfo { get; }

		public GdprManagerEnvironment(string termsOfUseWindowPath, int termsOfUseWindowLayer)
		{
			TermsOfUseWindowInfo = (termsOfUseWindowPath, termsOfUseWindowLayer);
		}
	}
}
