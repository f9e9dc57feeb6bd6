/*
 * Drives the Match-3 in-game menu: a settings panel that buttons open and close, an exit button,
 * and sound and music toggles backed by SoundSettingsStorage. The requested panel state lives in
 * isConfigurationRequired and is changed only through fillStateHelper.SetField. FillStateInner
 * syncs the toggles with stored settings and runs the show or hide animation when the request
 * differs from isConfigurationActive, the state last applied. Toggle clicks write to storage only;
 * the DataChanged subscription held between OnAppeared and OnDisappeared brings the change back
 * into FillStateInner. Create builds the instance with fragment layer 50, wires its events in
 * Setup, then loads the scene asset into it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.SoundSystem;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Match3Game
{
	/// <summary> Фрагмент меню M3 </summary>
	/// <summary> M3 menu fragment </summary>
	public class FragmentMatch3Menu : Fragment
	{
		private const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3Menu";

		/// <summary>
		/// Set only through the private constructor, so ToggleSettings and PerformExit need an
		/// instance built by Create.
		/// </summary>
		private readonly IEnvironment environment;

		/// <summary> Показывать ли меню настроек </summary>
		/// <summary> Type of showing settings menu </summary>
		private bool isConfigurationRequired;


		/// <summary> Показывается ли сейчас меню настроек </summary>
		/// <summary> Whether settings menu is showing now </summary>
		private bool? isConfigurationActive;

		/// <summary>
		/// Created in Setup with FillStateInner as its fill callback; Start and Stop bracket the
		/// visible lifetime in OnAppeared and OnDisappeared.
		/// </summary>
		private FillStateHelper fillStateHelper;
		/// <summary>
		/// Filled by Subscribe through its ref parameter in OnAppeared and released in
		/// OnDisappeared, so subscribing and unsubscribing come in pairs per appearance.
		/// </summary>
		private ISubscription settingsSubscription;

		#region Visual Content

		/// <summary> Ссылка на виджет открытия панели настроек </summary>
		/// <summary> Link to button which opens settings </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет открытия настроек.\nLink to Widget for open settings.")]
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		public LimeReferenceHelper<Widget> ButtonSettingsReference
		{
			get => buttonSettingsReferenceHelper;
			[Obsolete("Yuzu Only")] set => buttonSettingsReferenceHelper.SyncSetWith(value);
		}
		private readonly LimeReferenceHelper<Widget> buttonSettingsReferenceHelper;

		/// <summary> Ссылка на виджет выхода из активити </summary>
		/// <summary> Link to widget which exit from current activity </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет выхода из активити.\nLink to Widget for exit from activity.")]
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		public LimeReferenceHelper<Widget> ButtonExitReference
		{
			get => buttonExitReferenceHelper;
			[Obsolete("Yuzu Only")] set => buttonExitReferenceHelper.SyncSetWith(value);
		}
		private readonly LimeReferenceHelper<Widget> buttonExitReferenceHelper;

		/// <summary> Ссылка на виджет закрытия панели настроек </summary>
		/// <summary> Link to widget which closes settings menu </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на виджет, клик по которому закроет настройки.\nLink to Widget for close settings.")]
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		public LimeReferenceHelper<Widget> ClickOutPanelReference
		{
			get => clickOutPanelReferenceHelper;
			[Obsolete("Yuzu Only")] set => clickOutPanelReferenceHelper.SyncSetWith(value);
		}
		private readonly LimeReferenceHelper<Widget> clickOutPanelReferenceHelper;

		/// <summary> Ссылка на тумблер вкл/выкл эффектов звука </summary>
		/// <summary> Link to widget which switches sound effects </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на ToggleButton звуков.\nLink to ToggleButton of sounds.")]
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		public LimeReferenceHelper<ToggleButton> ToggleSoundReference
		{
			get => toggleSoundReferenceHelper;
			[Obsolete("Yuzu Only")] set => toggleSoundReferenceHelper.SyncSetWith(value);
		}
		private readonly LimeReferenceHelper<ToggleButton> toggleSoundReferenceHelper;

		/// <summary> Ссылка на тумблер вкл/выкл проигрывания музыки </summary>
		/// <summary> Link to widget which switches music </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на ToggleButton музыки.\nLink to ToggleButton of music.")]
		[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		public LimeReferenceHelper<ToggleButton> ToggleMusicReference
		{
			get => toggleMusicReferenceHelper;
			[Obsolete("Yuzu Only")] set => toggleMusicReferenceHelper.SyncSetWith(value);
		}
		private readonly LimeReferenceHelper<ToggleButton> toggleMusicReferenceHelper;

		/// <summary>
		/// The three Yuzu-only panel properties below only forward to this helper, so the values
		/// edited in Tangerine and the animation run in FillStateInner come from one place.
		/// </summary>
		private readonly SelectAnimationsHelper<PanelVisible> selectVisibilityAnimationsHelper;

		/// <summary> Id анимации показа/скрытия панели настроек </summary>
		/// <summary> Id of animation of showing/closing settings </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPanelVisibleAnimationIds))]
		public string PanelVisibleAnimationId
		{
			get => selectVisibilityAnimationsHelper.DisplayAnimationId;
			[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
			[SuppressMessage("ReSharper", "UnusedMember.Local")]
			set => selectVisibilityAnimationsHelper.DisplayAnimationId = value;
		}

		/// <summary> Маркер, запускающий анимацию показа панели настроек </summary>
		/// <summary> Marker which starts showing settings menu </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPanelVisibleMarkerIds))]
		public string PanelVisibleShowMarkerId
		{
			get => selectVisibilityAnimationsHelper.GetMarkerId(PanelVisible.Show);
			[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
			[SuppressMessage("ReSharper", "UnusedMember.Local")]
			set => selectVisibilityAnimationsHelper.SetMarkerId(PanelVisible.Show, value);
		}

		/// <summary> Маркер, запускающий анимацию скрытия панели настроек </summary>
		/// <summary> Marker which starts closing settings menu </summary>
		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListPanelVisibleMarkerIds))]
		public string PanelVisibleHideMarkerId
		{
			get => selectVisibilityAnimationsHelper.GetMarkerId(PanelVisible.Hide);
			[SuppressMessage("ReSharper", "ValueParameterNotUsed")]
			[SuppressMessage("ReSharper", "UnusedMember.Local")]
			set => selectVisibilityAnimationsHelper.SetMarkerId(PanelVisible.Hide, value);
		}

		public IEnumerable<(string, object)> TangerineListPanelVisibleAnimationIds() =>
			selectVisibilityAnimationsHelper.TangerineListAnimationIds();

		public IEnumerable<(string, object)> TangerineListPanelVisibleMarkerIds() =>
			selectVisibilityAnimationsHelper.TangerineListMarkerIds(false);

		#endregion

		#region Инициализация / Initialization

		[Obsolete("For Yuzu only")]
		public FragmentMatch3Menu()
		{
			buttonSettingsReferenceHelper = new LimeReferenceHelper<Widget>(this, "BtnConfigurate");
			buttonExitReferenceHelper = new LimeReferenceHelper<Widget>(this, "BtnPowerOff");
			clickOutPanelReferenceHelper = new LimeReferenceHelper<Widget>(this, "ClickOutPanel");
			toggleSoundReferenceHelper = new LimeReferenceHelper<ToggleButton>(this, "ToggleSoundSwitchAction");
			toggleMusicReferenceHelper = new LimeReferenceHelper<ToggleButton>(this, "ToggleMusicSwitchAction");

			// Show and Hide are paired here with the names ShowSettings and HideSettings, and
			// PanelMode is also passed; the marker properties above read and overwrite these per
			// PanelVisible value.
			selectVisibilityAnimationsHelper = new SelectAnimationsHelper<PanelVisible>(this, "PanelMode", new[]
			{
				(PanelVisible.Show, "ShowSettings"),
				(PanelVisible.Hide, "HideSettings")
			});
		}

		/// <summary>
		/// Chains to the parameterless constructor so the reference helpers exist before Setup
		/// wires their events.
		/// </summary>
		private FragmentMatch3Menu(IEnvironment environment, int fragmentLayer) : this()
		{
			this.environment = environment;
			Setup(fragmentLayer);
		}

		/// <inheritdoc cref="Fragment.Setup" />
		protected override void Setup(int fragmentLayer)
		{
			base.Setup(fragmentLayer);
			
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);

			clickOutPanelReferenceHelper.Resetup(
				w => w.Clicked += CloseSettings,
				w => w.Clicked -= CloseSettings);

			buttonSettingsReferenceHelper.Resetup(
				w => w.Clicked += ToggleSettings,
				w => w.Clicked -= ToggleSettings);

			buttonExitReferenceHelper.Resetup(
				w => w.Clicked += PerformExit,
				w => w.Clicked -= PerformExit);

			// The toggles listen to ToggleClicked rather than Clicked, and their handlers are the
			// static storage writers below.
			toggleMusicReferenceHelper.Resetup(
				w => w.ToggleClicked += ToggleMusic,
				w => w.ToggleClicked -= ToggleMusic);

			toggleSoundReferenceHelper.Resetup(
				w => w.ToggleClicked += ToggleEffects,
				w => w.ToggleClicked -= ToggleEffects);
		}

		private void CloseSettings()
		{
			fillStateHelper.SetField(ref isConfigurationRequired, false);
		}

		private void ToggleSettings()
		{
			// Clicks are ignored while the owner disallows the menu; CloseSettings has no such
			// check, so the outside click still closes the panel.
			if (!environment.IsMenuAllowed()) return;
			fillStateHelper.SetField(ref isConfigurationRequired, !isConfigurationRequired);
		}

		private void PerformExit()
		{
			// The owner's exit callback runs first, then the settings panel is requested closed so
			// it does not stay open.
			environment.OnExitPerformed();
			fillStateHelper.SetField(ref isConfigurationRequired, false);
		}

		/// <summary>
		/// Flips the effects flag in storage without touching the toggle; the widget is updated
		/// later through the DataChanged subscription and FillStateInner. Being static, it needs no
		/// menu instance.
		/// </summary>
		internal static void ToggleEffects()
		{
			AsyncStorage2<LocalUnsafeStorage>.Change<SoundSettingsStorage>(
				(ref SoundSettingsStorage data) => data.EffectsEnabled = !data.EffectsEnabled, true);
		}

		internal static void ToggleMusic()
		{
			AsyncStorage2<LocalUnsafeStorage>.Change<SoundSettingsStorage>(
				(ref SoundSettingsStorage data) => data.MusicEnabled = !data.MusicEnabled, true);
		}

		#endregion

		#region Lifecycle

		/// <inheritdoc cref="Fragment.OnAppeared" />
		protected override void OnAppeared()
		{
			base.OnAppeared();
			// The handler ignores its argument and only reports a model change, so any
			// SoundSettingsStorage change, whether from this menu or elsewhere, refreshes the
			// toggles.
			AsyncStorage2<LocalUnsafeStorage>.Instance.DataChanged.Subscribe(ref settingsSubscription, null,
				typeof(SoundSettingsStorage), _ => fillStateHelper.ModelChangedForSubscription());
			fillStateHelper.Start();
		}

		/// <inheritdoc cref="Fragment.OnDisappeared" />
		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			settingsSubscription.Unsubscribe();
			fillStateHelper.Stop();
		}
		
		/// <inheritdoc cref="Fragment.OnBackButtonPressed" />
		protected override void OnBackButtonPressed(BackButtonEventArgs eventArgs)
		{
			// With the panel closed the event is left unhandled for other handlers; with it open,
			// the back press only closes the panel.
			if (!isConfigurationRequired)
				return;
			fillStateHelper.SetField(ref isConfigurationRequired, false);
			eventArgs.Handled = true;
		}

		#endregion

		#region Data-to-Visual-State Fill Logic

		/// <summary>
		/// Reports the requested state, which can already be true before FillStateInner has run the
		/// show animation.
		/// </summary>
		public bool IsSettingsShown() => isConfigurationRequired;

		private void FillStateInner(bool animated)
		{
			// Storage is read on every fill rather than cached, so the toggles follow the latest
			// stored values.
			var soundsEnabled = AsyncStorage2<LocalUnsafeStorage>.Instance.Get<SoundSettingsStorage>().EffectsEnabled;
			var musicEnabled = AsyncStorage2<LocalUnsafeStorage>.Instance.Get<SoundSettingsStorage>().MusicEnabled;

			// A toggle is selected when its feature is off: with EffectsEnabled true the sound
			// toggle gets SetSelected(false).
			foreach (var component in toggleSoundReferenceHelper.EnumerateReferencedInstances())
				component.SetSelected(!soundsEnabled, false);
			foreach (var component in toggleMusicReferenceHelper.EnumerateReferencedInstances())
				component.SetSelected(!musicEnabled, false);


			// isConfigurationActive starts null, which never equals a bool, so the first fill
			// always runs an animation. For example, on a first fill with the panel not requested,
			// null differs from false, so active becomes false and Hide runs. Later fills with no
			// change stop here after refreshing the toggles.
			if (isConfigurationActive == isConfigurationRequired)
				return;

			isConfigurationActive =	isConfigurationRequired;
			selectVisibilityAnimationsHelper.TryRunAnimation(isConfigurationRequired ? PanelVisible.Show : PanelVisible.Hide, 
				default, animated ? 0 : 1);
		}

		#endregion

		#region Factory

		[SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
		public static FragmentMatch3Menu Create(IEnvironment environment, string customPath)
		{
			// Layer 50 is fixed here and reaches Setup through the private constructor before the
			// asset is loaded.
			var instance = new FragmentMatch3Menu(environment, 50);
			// Only a null customPath falls back to the default asset; an empty string is passed
			// through unchanged.
			return Node.Load<FragmentMatch3Menu>(customPath ?? AssetPath, instance, false);
		}

		#endregion
		
		#region Environment

		/// <summary>
		/// OnExitPerformed is called by the exit button, and IsMenuAllowed gates the settings
		/// button for both opening and closing.
		/// </summary>
		public interface IEnvironment
		{
			void OnExitPerformed();
			bool IsMenuAllowed();
		}
		
		private enum PanelVisible
		{
			Show,
			Hide
		}

		#endregion
	}
}
