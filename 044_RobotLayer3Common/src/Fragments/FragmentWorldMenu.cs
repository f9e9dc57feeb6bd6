/*
 * World menu HUD that shows coins, health, health recovery time and quest currency, and switches
 * menu modes chosen by the frontmost other fragment. Counts are written by FillState whenever the
 * meta, health, inventory or quest managers notify while the menu is on screen. The recovery time
 * is rewritten on every update from a PostEarlyUpdate component. Mode selection goes through a
 * FillStateHelper: fragment changes mark the model changed, each update forces pending changes,
 * and FillModeStateInner reads a WorldMenuModeComponent to pick the Mode marker and the State
 * marker. Setup must run before the menu appears, because it creates the helper and the Changed
 * subscription.
 */
using System;
using System.Collections.Generic;
using Robot.Layer3.Common.Match3Meta;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.QuestSystem;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common;
using static Cyvinix.Core1.Common.CitronLifeCycle.CitronBehaviorComponentLibrary;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;

namespace Robot.Layer3.Common.Fragments;

public class FragmentWorldMenu : Cyvinix.Core2.Common.ActivitiesSystem.Fragment
{
	const string AssetPath = "Group_World/Group_GUI/Assets_Fragments/Scenes/FragmentWorldMenu";

	/// <summary>
	/// Null until the first mode pass, so that pass always plays a State animation, since a bool
	/// never equals null.
	/// </summary>
	bool? activeInteractable;
	/// <summary>
	/// Starts null, so the first pass plays a Mode animation unless the resolved mode is also null.
	/// </summary>
	string activeMode;
	FillStateHelper modeFillStateHelper;
	/// <summary>
	/// Cached with the fragment it came from and recomputed only when the front fragment changes.
	/// </summary>
	WorldMenuModeComponent cachedModeComponent;
	Cyvinix.Core2.Common.ActivitiesSystem.Fragment cachedModeComponentFragment;
	readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> selectModeAnimationsHelper;
	readonly SelectAnimationsHelper<StateMarker> selectStateAnimationsHelper;
	readonly LimeReferenceHelper<INumberAcceptor> healthCountReferenceHelper;
	readonly LimeReferenceHelper<INumberAcceptor> healthTimeReferenceHelper;
	readonly LimeReferenceHelper<INumberAcceptor> softCurrencyCountReferenceHelper;
	readonly LimeReferenceHelper<INumberAcceptor> questCurrencyCountReferenceHelper;

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineDropDownListPropertyEditor("TangerineListModeAnimationIds")]
	[TangerineTooltip("Анимация Mode.\nMode animation.")]
	[Obsolete("Yuzu Only")]
	public string ModeAnimationId
	{
		set => selectModeAnimationsHelper.DisplayAnimationId = value;
		get => selectModeAnimationsHelper.DisplayAnimationId;
	}

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineDropDownListPropertyEditor("TangerineListStateAnimationIds")]
	[TangerineTooltip("Анимация State.\nState animation.")]
	[Obsolete("Yuzu Only")]
	public string StateAnimationId
	{
		set => selectStateAnimationsHelper.DisplayAnimationId = value;
		get => selectStateAnimationsHelper.DisplayAnimationId;
	}

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineDropDownListPropertyEditor("TangerineListStateMarkersIds")]
	[TangerineTooltip("Маркер Default анимации State.\nDefault marker of State animation.")]
	public string DefaultStateMarkerId
	{
		get => selectStateAnimationsHelper.GetMarkerId(StateMarker.Default);
		[Obsolete("Yuzu Only")]
		set => selectStateAnimationsHelper.SetMarkerId(StateMarker.Default, value);
	}

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineDropDownListPropertyEditor("TangerineListStateMarkersIds")]
	[TangerineTooltip("Маркер Info анимации State.\nInfo marker of State animation.")]
	public string InfoStateMarkerId
	{
		get => selectStateAnimationsHelper.GetMarkerId(StateMarker.Info);
		[Obsolete("Yuzu Only")]
		set => selectStateAnimationsHelper.SetMarkerId(StateMarker.Info, value);
	}

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на INumberAcceptor количества жизней.\nLink to INumberAcceptor health count.")]
	[Obsolete("Yuzu Only")]
	public LimeReferenceHelper<INumberAcceptor> healthCountReference
	{
		get => healthCountReferenceHelper;
		set => healthCountReferenceHelper.SyncSetWith(value);
	}

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на INumberAcceptor времени восстановления жизней.\nLink to INumberAcceptor health recovery time.")]
	[Obsolete("Yuzu Only")]
	public LimeReferenceHelper<INumberAcceptor> healthTimeReference
	{
		get => healthTimeReferenceHelper;
		set => healthTimeReferenceHelper.SyncSetWith(value);
	}

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на INumberAcceptor количества монет.\nLink to INumberAcceptor coins count.")]
	[Obsolete("Yuzu Only")]
	public LimeReferenceHelper<INumberAcceptor> softCurrencyCountReference
	{
		get => softCurrencyCountReferenceHelper;
		set => softCurrencyCountReferenceHelper.SyncSetWith(value);
	}

	[TangerineStaticProperty]
	[YuzuMember]
	[TangerineTooltip("Ссылка на INumberAcceptor количества квестовой валюты.\nLink to INumberAcceptor quest currency count.")]
	[Obsolete("Yuzu Only")]
	public LimeReferenceHelper<INumberAcceptor> questCurrencyCountReference
	{
		get => questCurrencyCountReferenceHelper;
		set => questCurrencyCountReferenceHelper.SyncSetWith(value);
	}

	/// <summary>
	/// Created in Setup and notified by the ActiveMode setter; it is null before Setup.
	/// </summary>
	public SubscriptionHelper Changed { get; private set; }

	public string ActiveMode
	{
		get => activeMode;
		private set
		{
			// Equal values return early, so Changed fires only on a real switch.
			if (activeMode == value) {
				return;
			}

			activeMode = value;
			Changed.Notify();
		}
	}

	[Obsolete("Yuzu Only")]
	public FragmentWorldMenu()
	{
		// The Mode animation has no marker enum; FillModeStateInner uses the mode string itself as
		// the marker name in this animation.
		selectModeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(
			this, "Mode");
		selectStateAnimationsHelper = new SelectAnimationsHelper<StateMarker>(this);
		// Default relative paths to the widgets inside the loaded scene.
		healthCountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Health/Count");
		healthTimeReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Health/Time");
		softCurrencyCountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Coins/Count");
		questCurrencyCountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Stars/Count");
	}

	FragmentWorldMenu(int fragmentLayer) : this()
	{ 
		Setup(fragmentLayer);
	}

	protected override void Setup(int fragmentLayer)
	{
		base.Setup(fragmentLayer);
		modeFillStateHelper = new FillStateHelper(
			false, false, false, FillModeStateInner);
		// Runs OnUpdatingInner on each update.
		Components.Add(new PostEarlyUpdate<FragmentWorldMenu>(OnUpdatingInner));
		Changed = new BasicSubscriptionHelper(nameof(FragmentWorldMenu));

		// The first two callbacks are null here, so only FillState is handed to each count
		// reference helper.
		healthCountReferenceHelper.Resetup(null, null, FillState);
		healthTimeReferenceHelper.Resetup(null, null, FillState);
		softCurrencyCountReferenceHelper.Resetup(null, null, FillState);
		questCurrencyCountReferenceHelper.Resetup(null, null, FillState);
	}

	/// <summary>
	/// Named in the dropdown attributes above, these three methods supply the inspector choices for
	/// the animation and marker properties.
	/// </summary>
	public IEnumerable<(string, object)> TangerineListModeAnimationIds()
	{
		return selectModeAnimationsHelper.TangerineListAnimationIds();
	}

	public IEnumerable<(string, object)> TangerineListStateAnimationIds()
	{
		return selectStateAnimationsHelper.TangerineListAnimationIds();
	}

	public IEnumerable<(string, object)> TangerineListStateMarkersIds()
	{
		return selectStateAnimationsHelper.TangerineListMarkerIds(false);
	}

	void OnUpdatingInner(float delta)
	{
		// The health timer changes every second, so it is refreshed every update rather than on
		// notifications; for example, 90 seconds remaining writes 90.
		var time = PlayerHealth.Instance.DisplayedTime;
		foreach (var referenceInstance in healthTimeReferenceHelper.EnumerateReferencedInstances())
		{
			referenceInstance.Number = time.TotalSeconds;
		}

		// Applies any mode change marked since the last update, so a mode change costs at most one
		// FillModeStateInner call per update.
		modeFillStateHelper.ForceModelChanges();
	}

	protected override void OnAppeared()
	{
		base.OnAppeared();
		Match3MetaManager.Instance.Subscribe(FillState);
		PlayerHealth.Instance.Subscribe(FillState);
		PlayerInventory.Instance.Subscribe(FillState);
		QuestManager.Instance.Subscribe(FillState);
		// Started after the subscriptions so mode updates run only while the menu is on screen.
		modeFillStateHelper.Start();
	}

	protected override void OnDisappeared()
	{
		Match3MetaManager.Instance.Unsubscribe(FillState);
		PlayerHealth.Instance.Unsubscribe(FillState);
		PlayerInventory.Instance.Unsubscribe(FillState);
		QuestManager.Instance.Unsubscribe(FillState);
		// Stopped before the base call, mirroring OnAppeared.
		modeFillStateHelper.Stop();
		base.OnDisappeared();
	}

	protected override void OnFragmentsChanged()
	{
		base.OnFragmentsChanged();
		// Only marks the mode as stale; the recomputation happens at the next forced update.
		modeFillStateHelper.ModelChanged();
	}

	void FillModeStateInner(bool animated)
	{
		// Accepts any other fragment that is active, or that is inactive but whose component
		// allows it; an active fragment without the component also passes.
		bool Predicate(Cyvinix.Core2.Common.ActivitiesSystem.Fragment fragment)
		{
			return fragment != this && (
				(fragment.Components.Get<WorldMenuModeComponent>()?.InactiveFragmentAllowed ?? false) ||
				   fragment.IsActive);
		}

		// Unlike Predicate, this one requires the component, so a dependent fragment counts only
		// if it asks for a mode.
		bool PredicateSlave(Cyvinix.Core2.Common.ActivitiesSystem.Fragment fragment)
		{
			return fragment != this && fragment.Components.Get<WorldMenuModeComponent>() != null &&
				   (fragment.Components.Get<WorldMenuModeComponent>().InactiveFragmentAllowed ||
				    fragment.IsActive);
		}

		// Independent fragments take priority; dependent ones are searched only when no
		// independent fragment matches.
		var fragment = Context.GetFrontFragment(null, BehaviourType.Independent, Predicate) ??
					   Context.GetFrontFragment(null, BehaviourType.Dependent, PredicateSlave);
		if (cachedModeComponentFragment != fragment)
		{
			cachedModeComponentFragment = fragment;
			cachedModeComponent = fragment?.Components.Get<WorldMenuModeComponent>();
			// A root component with an empty Mode is replaced by the WorldMenuModeProvider lookup.
			// If that node or its component is missing, the cache becomes null and the mode falls
			// back to "None", interactable.
			if (cachedModeComponent == null || string.IsNullOrEmpty(cachedModeComponent.Mode))
			{
				cachedModeComponent = fragment?.Nodes.TryFind("WorldMenuModeProvider")?.Components.Get<WorldMenuModeComponent>();
			}
		}
		// "None" must exist as a marker of the Mode animation for the no-component case.
		var mode = "None";
		if (cachedModeComponent != null)
		{
			mode = cachedModeComponent.Mode;
		}
		if (mode != ActiveMode)
		{
			// Plays the marker named by the mode in the Mode animation. It then publishes
			// ActiveMode and begins an activity transition that lasts while that animation is
			// still running.
			TryRunAnimation(
				mode, selectModeAnimationsHelper.AnimationId, 0.0);
			ActiveMode = mode;
			ActivityManager.Instance.BeginTransition(
				new ActivityManager.DelegatableTransitionSource(this,
				() => this.IsAnimationRunning(selectModeAnimationsHelper.AnimationId)));
		}
		// Defaults to true without a component, which selects the Default State marker.
		var interactable = cachedModeComponent?.IsInteractable ?? true;
		// An unchanged interactability replays nothing, so the State animation is not restarted
		// every update.
		if (interactable == activeInteractable)
		{
			return;
		}
		activeInteractable = interactable;
		selectStateAnimationsHelper.TryRunAnimation((interactable)
			? StateMarker.Default
			: StateMarker.Info);
	}

	void FillState()
	{
		// Each value is read once and written to every referenced widget of its kind.
		var coins = PlayerInventory.Instance.SoftCurrency;
		foreach (var referenceInstance in softCurrencyCountReferenceHelper.EnumerateReferencedInstances())
		{
			referenceInstance.Number = coins;
		}

		var health = PlayerHealth.Instance.CalculateHealth();
		foreach (var referenceInstance in healthCountReferenceHelper.EnumerateReferencedInstances())
		{
			referenceInstance.Number = health;
		}
  
		var quest = QuestManager.Instance.QuestCurrency;
		foreach (var referenceInstance in questCurrencyCountReferenceHelper.EnumerateReferencedInstances())
		{
			referenceInstance.Number = quest;
		}
	}

	/// <summary>
	/// Returns the instance it built and set up, not the value returned by Node.Load.
	/// </summary>
	public static FragmentWorldMenu Create()
	{
		var fragment = new FragmentWorldMenu(60);
		Node.Load<FragmentWorldMenu>(AssetPath, fragment);
		return fragment;
	}

	/// <summary>
	/// Scene data read by FillModeStateInner. Mode names a marker of the menu's Mode animation,
	/// IsInteractable picks the Default or Info State marker, and InactiveFragmentAllowed lets a
	/// hiding fragment still count.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Robot/")]
	[TangerineTooltip("[Art]\nЗадает необходимость показаться мировому меню из FragmentWorldMenu\n" +
	                  "в требуемом состоянии, должен быть на руте ближайшего фрагмента или\n" +
	                  "на фрейме с названием WorldMenuModeProvider\n\n" +
	                  "Sets the need to show the world menu from the FragmentWorldMenu\n" +
	                  "in the required state, must be on the root of the nearest fragment or\n" +
	                  "on a frame named WorldMenuModeProvider")]
	public class WorldMenuModeComponent : NodeComponent
	{
		string mode;
		bool isInteractable;
		bool inactiveFragmentAllowed;

		[YuzuMember]
		public string Mode
		{
			get => mode;
			[Obsolete("Yuzu Only")]
			set => mode = value;
		}

		[YuzuMember]
		public bool IsInteractable
		{
			get => isInteractable;
			[Obsolete("Yuzu Only")]
			set => isInteractable = value;
		}

		[YuzuMember]
		[TangerineTooltip("Будет ли работать, если фрагмент вошел в фазу неактивености (скрывается)\n" +
		                  "Will it work if the fragment has entered the inactivity phase (hiding)")]
		public bool InactiveFragmentAllowed
		{
			get => inactiveFragmentAllowed;
			[Obsolete("Yuzu Only")]
			set => inactiveFragmentAllowed = value;
		}
	}

	/// <summary>
	/// Mapped to marker ids through DefaultStateMarkerId and InfoStateMarkerId.
	/// </summary>
	enum StateMarker
	{
		Default,
		Info,
	}
}
