/*
 * Settings popup that binds two groups of toggle buttons to the sound-effect and music flags in
 * the stored sound settings. Clicking a button flips the stored flag through the async storage.
 * While the popup is shown, a storage change subscription redraws every referenced button from the
 * stored values, so the buttons follow storage rather than their own click state. The subscription
 * opens in OnWillAppear and closes in OnDisappeared, so those two calls pair up.
 */
namespace Robot.Layer3.Common.Settings
{
	using Robot.Layer3.Common.Common;
    using Cyvinix.Core1.Common.Store;
    using Cyvinix.Core1.Common.Utils;
    using Cyvinix.Core1.Common.Widgets;
    using Cyvinix.Core2.Common.SoundSystem;
    using Lime;
    using Yuzu;
    using System;
    using AsyncStorage = Cyvinix.Core1.Common.Store.AsyncStorage2<Cyvinix.Core1.Common.Store.LocalUnsafeStorage>;

	/// <summary>
	/// Класс обработки окна настроек.
	/// </summary>
	public class FragmentSettings : PopupFragment
	{
		/// <summary>
		/// Holds the toggle buttons referenced for sound effects; its attach and detach handlers
		/// are set in CtorPartial.
		/// </summary>
		private readonly LimeReferenceHelper<ToggleButton> soundWidgetReferenceHelper;

		private readonly LimeReferenceHelper<ToggleButton> musicWidgetReferenceHelper;

		/// <summary>
		/// Handle for the storage change subscription, filled by reference in OnWillAppear and used
		/// to unsubscribe in OnDisappeared.
		/// </summary>
		private ISubscription settingsSubscription;

		/// <summary>
		/// Getter\Setter: SoundWidgetReference.
		/// </summary>
		[YuzuMember, TangerineStaticProperty,
		 TangerineTooltip("Ссылка на ToggleButton вкл\\откл. музыкальные эффекты.\n" +
		                  "Link to ToggleButton which enable\\disable sound fx.")]
		public LimeReferenceHelper<ToggleButton> SoundWidgetReference
		{
			get { return this.soundWidgetReferenceHelper; }

			// Deserialization passes the value to SyncSetWith on the helper built in the
			// constructor; the readonly field itself is never replaced.
			[Obsolete("Yuzu Only")] set { this.soundWidgetReferenceHelper.SyncSetWith(value); }
		}

		/// <summary>
		/// Getter\Setter: MusicWidgetReference.
		/// </summary>
		[YuzuMember, TangerineStaticProperty,
		 TangerineTooltip("Ссылка на ToggleButton вкл\\откл. музыку.\n" +
		                  "Link to ToggleButton which enable\\disable music.")]
		public LimeReferenceHelper<ToggleButton> MusicWidgetReference
		{
			get { return this.musicWidgetReferenceHelper; }

			[Obsolete("Yuzu Only")] set { this.musicWidgetReferenceHelper.SyncSetWith(value); }
		}

		/// <inheritdoc />
		protected override void OnWillAppear()
		{
			base.OnWillAppear();
			// Only changes to SoundSettingsStorage trigger FillState, and in the shown code this
			// callback is the only caller of FillState.
			AsyncStorage.Instance.DataChanged.Subscribe(
				ref this.settingsSubscription, null, typeof(SoundSettingsStorage),
				_ => { this.FillState(); });
		}

		/// <inheritdoc />
		protected override void OnDisappeared()
		{
			// Unsubscribing here stops storage changes from redrawing the buttons of a popup that
			// is no longer shown.
			this.settingsSubscription.Unsubscribe();
			base.OnDisappeared();
		}

		[Obsolete("For Yuzu only")]
		public FragmentSettings()
		{
			this.soundWidgetReferenceHelper = new LimeReferenceHelper<ToggleButton>(this);
			this.musicWidgetReferenceHelper = new LimeReferenceHelper<ToggleButton>(this);
			// Handlers are wired only after both helpers exist, because CtorPartial configures
			// each of them.
			this.CtorPartial();
		}

		private void CtorPartial()
		{
			// The paired add and remove lambdas let the helper attach the click handler to a
			// button it binds and detach it again, so each button gets exactly one subscribe and
			// one unsubscribe.
			this.soundWidgetReferenceHelper.Resetup(
				button => { button.ToggleClicked += SwitchEnableSounds; },
				button => { button.ToggleClicked -= SwitchEnableSounds; });

			this.musicWidgetReferenceHelper.Resetup(
				button => { button.ToggleClicked += SwitchEnableMusic; },
				button => { button.ToggleClicked -= SwitchEnableMusic; });
		}

		private void FillState()
		{
			// Both flags are read before the loops, so every button in a group is set to the same
			// value.
			var effectsEnabled = AsyncStorage.Instance.Get<SoundSettingsStorage>().EffectsEnabled;
			var musicEnabled = AsyncStorage.Instance.Get<SoundSettingsStorage>().MusicEnabled;

			foreach (var button in this.soundWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				button.SetSelected(effectsEnabled);
			}

			foreach (var button in this.musicWidgetReferenceHelper.EnumerateReferencedInstances())
			{
				button.SetSelected(musicEnabled);
			}
		}

		/// <summary>
		/// The handler inverts the stored flag instead of reading the button's state, so two quick
		/// clicks bring the flag back to its starting value.
		/// </summary>
		private static void SwitchEnableMusic()
		{
			AsyncStorage.Change(
				new AsyncStorage2MemberProcessor<SoundSettingsStorage>(
					(ref SoundSettingsStorage storage) => { storage.MusicEnabled = !storage.MusicEnabled; }), true);
		}

		private static void SwitchEnableSounds()
		{
			AsyncStorage.Change(
				new AsyncStorage2MemberProcessor<SoundSettingsStorage>(
					(ref SoundSettingsStorage storage) => { storage.EffectsEnabled = !storage.EffectsEnabled; }), true);
		}
	}
}
