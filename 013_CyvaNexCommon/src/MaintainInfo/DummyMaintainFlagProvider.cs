/*
 * Maintenance flag provider that reads the flag from a settings provider on every access. Changed
 * is created but nothing here ever notifies it, so subscribers learn of no change from this class.
 */
using Cyvinix.Core1.Common.Utils;

namespace CyvaNex.Common.MaintainInfo
{
	public class DummyMaintainFlagProvider : IMaintainFlagProvider
	{
		public enum Settings
		{
			IsUnderMaintenance
		}

		private readonly Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<Settings> settingsProvider;

		public bool IsUnderMaintenance => settingsProvider.GetValue<bool>(Settings.IsUnderMaintenance);
		public SubscriptionHelper Changed { get; }

		public DummyMaintainFlagProvider(Cyvinix.Core1.Common.SettingsProvider.SettingsProvider<Settings> settingsProvider)
		{
			this.settingsProvider = settingsProvider;
			Changed = new BasicSubscriptionHelper("DummyMaintainFlagProvider");
		}
	}
}
