/*
 * Keeps the player's name in shared async storage and substitutes it into UI text. Activate
 * creates the single Instance and registers processors on SimpleText and RichText that replace a
 * configured tag with the current name. Subscribe and Unsubscribe forward to a helper that reports
 * storage changes.
 */
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.SettingsProvider;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using System;
using Yuzu;
using Yuzu.Binary;

namespace Robot.Layer3.Common.Player
{
	public class PlayerProfile
	{
		private class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public string PlayerName;

			void IAsyncStorage2Member.OnChanged() { }
			IAsyncStorage2Member IAsyncStorage2Member.Clone() => (Storage)MemberwiseClone();
		}

		public enum SettingsKey
		{
			DefaultPlayerName,
			PlayerNameTag,
		}

		public static PlayerProfile Instance { get; private set; }

		public string PlayerName
		{
			// A stored null name falls back to the DefaultPlayerName setting.
			get => AsyncStorage2<SharedStorage>.Instance.Get<Storage>().PlayerName ??
				settings.GetValue<string>(SettingsKey.DefaultPlayerName);
			set
			{
				// Comparing against the effective name skips a storage write when nothing changes,
				// including when the default name is assigned while none is stored.
				if (PlayerName != value) {
					AsyncStorage2<SharedStorage>.Change((ref Storage storage) => storage.PlayerName = value);
				}
			}
		}

		public string DefaultPlayerName => settings.GetValue<string>(SettingsKey.DefaultPlayerName);

		private readonly SettingsProvider<SettingsKey> settings;
		private readonly LegacySubscriptionHelperAdapter storageChangedAdapter;

		private PlayerProfile(SettingsProvider<SettingsKey> settings)
		{
			this.settings = settings;
			this.storageChangedAdapter = new LegacySubscriptionHelperAdapter(
				AsyncStorage2<SharedStorage>.Instance.CreateSubscriptionHelperForType<Storage>("PlayerProfile", 50)
			);
		}

		private void Initialize()
		{
			// This reads Instance, so it relies on Activate having assigned Instance first.
			SimpleText.GlobalTextProcessor += Instance.SimpleTextProcessor;
			RichText.GlobalTextProcessor += Instance.RichTextProcessor;
		}

		public void Subscribe(Action onChanged)
		{
			storageChangedAdapter.Subscribe(onChanged);
		}

		public void Unsubscribe(Action onChanged)
		{
			storageChangedAdapter.Unsubscribe(onChanged);
		}

		private void SimpleTextProcessor(ref string text, Widget w)
		{
			var tag = settings.GetValue<string>(SettingsKey.PlayerNameTag);
			// Null text stays null, and every occurrence of the tag is replaced.
			text = text?.Replace(tag, PlayerName);
		}

		private void RichTextProcessor(ref string text, Widget w)
		{
			var tag = settings.GetValue<string>(SettingsKey.PlayerNameTag);
			// The name is escaped so characters in it are not read as rich text markup.
			text = text?.Replace(tag, RichText.Escape(PlayerName));
		}

		public static void Activate(SettingsProvider<SettingsKey> settings)
		{
			if (Instance != null) {
				throw new InvalidOperationException("PlayerProfile already activated");
			}
			Instance = new PlayerProfile(settings);
			Instance.Initialize();
		}
	}
}
