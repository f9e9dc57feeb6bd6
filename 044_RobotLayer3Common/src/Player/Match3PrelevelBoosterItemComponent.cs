/*
 * Binds one prelevel match-3 booster list entry to its widgets: it writes the owned count into
 * number acceptors, sets the toggle button's active and selected state, and runs the "Type" and
 * "State" animations. The booster arrives through ProvideEntity or, if still unset, is looked up
 * in the owner's context when the component enters the game. Both paths refresh through
 * fillStateHelper.ModelChanged, and the helper is started and stopped as in-game ownership comes
 * and goes. A toggle click opens an unavailability or purchase fragment, or flips the booster's
 * selection in the shared items context. The component also acts as a context source, exposing the
 * booster item and its type to seekers.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Widgets;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.Extensions;
using Lime;
using Yuzu;

namespace Robot.Layer3.Common.Player;

[TangerineRegisterComponent]
[TangerineMenuPath("Player/")]
public partial class Match3PrelevelBoosterItemComponent
	: CitronComponent<Match3PrelevelBoosterItemComponent>,
		IContextSeeker,
		IPropertyLocker,
		IListEntityComponent
{
	/// <summary>
	/// Keys for the state animation's markers; FillState picks Owned when the count is above zero
	/// and Add otherwise.
	/// </summary>
	enum OnStateMarker
	{
		Owned,
		Add
	}

	private readonly LimeReferenceHelper<INumberAcceptor> counterNumberWidgetReferenceHelper;

	private FillStateHelper fillStateHelper;

	private Match3PrelevelBoosterItem boosterItem;

	/// <summary>
	/// Selection flag pushed to toggle buttons by FillState; it only changes when a click toggles
	/// the value held by the items context.
	/// </summary>
	private bool isSelected;

	/// <summary>
	/// Created when the owner enters the game; OnClicked searches it for the items context, so
	/// selection toggling depends on that step having run.
	/// </summary>
	private IContextSeeker contextSeeker;

	/// <summary>
	/// Uses no marker enum; FillState selects the type animation's marker by the booster type id.
	/// </summary>
	private readonly SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers> typeAnimationsHelper;

	private readonly SelectAnimationsHelper<OnStateMarker> stateAnimationsHelper;

	private readonly LimeReferenceHelper<ToggleButton> toggleButtonReferenceHelper;

	[YuzuMember]
	[TangerineDropDownListPropertyEditor("TangerineListTypeAnimationIds")]
	[TangerineStaticProperty]
	[TangerineTooltip("Id анимации, которая отвечает за отображение типа бустера\n\nThe Animaion Id, which responses for the displaying of the booster type")]
	[Obsolete("Yuzu Only")]
	public string TypeAnimationId
	{
		get => typeAnimationsHelper.DisplayAnimationId;
		set => typeAnimationsHelper.DisplayAnimationId = value;
	}

	[YuzuMember]
	[TangerineDropDownListPropertyEditor("TangerineListDefaultAnimationIds")]
	[TangerineStaticProperty]
	[TangerineTooltip("Id анимации, которая отвечает за отображение состояния наличия или покупки бустера\n\nThe Animaion Id, which displays a statement of the booster whether it is available or requires to buy")]
	[Obsolete("Yuzu Only")]
	public string StateAnimationId
	{
		get => stateAnimationsHelper.DisplayAnimationId;
		set => stateAnimationsHelper.DisplayAnimationId = value;
	}

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineTooltip("Маркер StateAnimation который будет запущен если у игрока есть бустеры в наличии\n\nThe marker of the StateAnimation that will be launched if player has boosters")]
	[TangerineDropDownListPropertyEditor("ListTangerineOnStateMarkerIds")]
	public string OnStateOwnedMarkerId
	{
		get => stateAnimationsHelper.GetMarkerId(OnStateMarker.Owned);
		[Obsolete("Yuzu Only")] set => stateAnimationsHelper.SetMarkerId(OnStateMarker.Owned, value);
	}

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineTooltip("Маркер StateAnimation который будет запущен если у игрока нет бустеров в наличии\n\nThe marker of the StateAnimation that will be launched if player hasn't boosters")]
	[TangerineDropDownListPropertyEditor("ListTangerineOnStateMarkerIds")]
	public string OnStateAddMarkerId
	{
		get => stateAnimationsHelper.GetMarkerId(OnStateMarker.Add);
		[Obsolete("Yuzu Only")] set => stateAnimationsHelper.SetMarkerId(OnStateMarker.Add, value);
	}

	[YuzuMember]
	[Obsolete("Yuzu Only")]
	[TangerineTooltip("Lime-ссылка на NumberAcceptor, в который присваивать количество имеющихся бустеров у игрока\n\nLime-link to NumberAcceptor, in which to assign the number of available count of the player's boosters")]
	public LimeReferenceHelper<INumberAcceptor> CounterNumberWidgetReference
	{
		get => counterNumberWidgetReferenceHelper;
		// The field is readonly, so the assigned value is synced into the existing helper instead
		// of replacing it.
		set => counterNumberWidgetReferenceHelper.SyncSetWith(value);
	}

	[YuzuMember]
	[Obsolete("Yuzu Only")]
	[TangerineTooltip("Lime-ссылка на ToggleButton, который отвечает за активацию бустера\n\nLime-link to ToggleButton, which responses for the booster activation")]
	public LimeReferenceHelper<ToggleButton> ToggleButtonReference
	{
		get => toggleButtonReferenceHelper;
		set => toggleButtonReferenceHelper.SyncSetWith(value);
	}

	private string unavailableFragmentPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3BoosterUnavailablePopup";

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineFileProperty("tan", "scene")]
	[TangerineTooltip("Путь до фрагмента, который покажется, если нажали на бустер, который сейчас недоступен\nThe path to the fragment that will appear if you clicked on the booster, which is currently unavailable")]
	public string UnavailableFragmentPath
	{
		get => unavailableFragmentPath;
		[Obsolete("Yuzu Only")] set => unavailableFragmentPath = value;
	}

	private string purchaseFragmentPath = "Assets_Fragments/Scenes/FragmentUniversalPurchase";

	[YuzuMember]
	[TangerineStaticProperty]
	[TangerineFileProperty("tan", "scene")]
	[TangerineTooltip("Путь до фрагмента, который покажется, если нажали на бустер, который закончился\nThe path to the fragment that will appear if you clicked on the booster, which ended")]
	public string PurchaseFragmentPath
	{
		get => purchaseFragmentPath;
		[Obsolete("Yuzu Only")] set => purchaseFragmentPath = value;
	}

	protected override void OnInGameOwnerChanged()
	{
		base.OnInGameOwnerChanged();
		// Comparing with true treats a null Owner as not in game, so detaching stops the helper.
		if (Owner?.IsInGame() == true)
		{
			contextSeeker = new DefaultNodesContextSeeker(Owner);
			// The ??= keeps a booster already supplied by ProvideEntity; the context lookup only
			// fills an empty slot.
			boosterItem ??= contextSeeker.FindContext<Match3PrelevelBoosterItem>();
			fillStateHelper.Start();
		}
		else
		{
			fillStateHelper.Stop();
		}
	}

	public Match3PrelevelBoosterItemComponent()
	{
		counterNumberWidgetReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "ToggleButton/Counter/Number");
		toggleButtonReferenceHelper = new LimeReferenceHelper<ToggleButton>(this, "ToggleButton");
		// The animation helpers start with the owner known at construction; OnOwnerChanged
		// re-points them whenever the owner changes.
		stateAnimationsHelper = new SelectAnimationsHelper<OnStateMarker>(base.Owner, "State",
			(OnStateMarker.Add, "Add"),
			(OnStateMarker.Owned, "Owned"));
		typeAnimationsHelper = new SelectAnimationsHelper<SelectAnimationsHelper.VoidMarkers>(base.Owner, "Type");
		CtorPartial();
	}

	/// <summary>
	/// Copies the booster model onto the widgets and does nothing until a booster is known. For
	/// example, with Count 0 and Available true, every counter shows 0, buttons are active, and the
	/// state animation runs the Add marker.
	/// </summary>
	private void FillState(bool animated)
	{
		if (boosterItem is null)
		{
			return;
		}
		foreach (var counterNumberWidget in counterNumberWidgetReferenceHelper.EnumerateReferencedInstances())
		{
			counterNumberWidget.Number = boosterItem.Count;
		}
		foreach (var toggleButton in toggleButtonReferenceHelper.EnumerateReferencedInstances())
		{
			toggleButton.SetActive(boosterItem.Available);
			toggleButton.SetSelected(isSelected);
		}
		// The booster type id acts as the marker to run on the type animation.
		typeAnimationsHelper.TryRunAnimation(boosterItem.Type.Id);
		stateAnimationsHelper.TryRunAnimation(boosterItem.Count > 0 ? OnStateMarker.Owned : OnStateMarker.Add);
	}

	public IEnumerable<(string, object)> TangerineListTypeAnimationIds()
	{
		return typeAnimationsHelper.TangerineListAnimationIds();
	}

	public IEnumerable<(string, object)> TangerineListDefaultAnimationIds()
	{
		return stateAnimationsHelper.TangerineListAnimationIds();
	}

	public IEnumerable<(string, object)> ListTangerineOnStateMarkerIds()
	{
		return stateAnimationsHelper.TangerineListMarkerIds();
	}

	/// <summary>
	/// The checks run in a fixed order: an unavailable booster shows the unavailability fragment
	/// even when its count is positive, and an available one with Count 0 opens the purchase
	/// fragment. Only an available booster with a positive count toggles selection.
	/// </summary>
	private void OnClicked()
	{
		if (boosterItem is null)
		{
			return;
		}
		if (!boosterItem.Available)
		{
			// The fragment loads asynchronously; if the callback receives null, nothing is shown.
			Owner.LoadInGameAssetAsync<Fragment>(UnavailableFragmentPath, delegate(Fragment fragment)
			{
				if (fragment is not null)
				{
					// The booster fills in the fragment before the fragment is added to the
					// current activity.
					boosterItem.ShowAvailabilityInfo(fragment);
					ActivityManager.Instance.GetActivity().AddFragment(fragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent,
						Owner, null);
				}
			});
			return;
		}
		if (boosterItem.Count <= 0)
		{
			Owner.LoadInGameAssetAsync<Fragment>(PurchaseFragmentPath, delegate(Fragment fragment)
			{
				if (fragment is not null)
				{
					ActivityManager.Instance.GetActivity().AddFragment(fragment, Activity.AddMode.Normal, Fragment.BehaviourType.Independent,
						Owner, null);
				}
			});
			return;
		}
		var match3PrelevelBoosterItemsContext = contextSeeker.FindContext<IMatch3PrelevelBoosterItemsContext>();
		// The new value inverts what the context reports, not the local flag, so the context stays
		// the source of truth for selection.
		isSelected = !match3PrelevelBoosterItemsContext.IsSelected(boosterItem.Type);
		match3PrelevelBoosterItemsContext.SetSelected(boosterItem.Type, isSelected);
		// The refresh goes through the helper rather than calling FillState directly, matching the
		// other model-change paths.
		fillStateHelper.ModelChanged(null);
	}

	protected override void OnOwnerChanged(Node oldOwner)
	{
		base.OnOwnerChanged(oldOwner);
		// Keeps both animation helpers pointed at the node this component now belongs to.
		typeAnimationsHelper.OnOwnerChanged(base.Owner);
		stateAnimationsHelper.OnOwnerChanged(base.Owner);
	}

	bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
	{
		// Edits made with isExternal false are never locked; only external edits to the names
		// listed below are refused.
		if (!isExternal)
		{
			return false;
		}
		if ((propertyName == "counterNumberWidgetReferenceHelper" || propertyName == "TypeAnimationId" ||
			propertyName == "StateAnimationId" || propertyName == "OnStateAddMarkerId" || propertyName == "OnStateOwnedMarkerId" ||
			propertyName == "HitTestMethod")
		)
		{
			return true;
		}
		return false;
	}

	void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
	{
		// Entities of other types are ignored and the previous booster stays bound.
		if (entity is not Match3PrelevelBoosterItem match3PrelevelBoosterItem)
		{
			return;
		}
		boosterItem = match3PrelevelBoosterItem;
		fillStateHelper.ModelChanged(null);
	}

	/// <summary>
	/// The booster item is checked before its type, and the first match wins; without a booster, or
	/// with no match, default(C) is returned. analyzedObjects is passed to each check unchanged.
	/// </summary>
	C IContextSeeker.FindContext<C>(Func<C, bool> predicate, HashSet<object> analyzedObjects)
	{
		if (boosterItem is null)
		{
			return default(C);
		}
		if (ContextSeeker.AnalyzeObject<C>(boosterItem, predicate, analyzedObjects, out var context))
		{
			return context;
		}
		if (ContextSeeker.AnalyzeObject<C>(boosterItem.Type, predicate, analyzedObjects, out context))
		{
			return context;
		}
		return default(C);
	}

	/// <summary>
	/// Subscribes the click handler when a toggle button is mounted.
	/// </summary>
	private void ToggleButtonMounted(ToggleButton button)
	{
		button.ToggleClicked += OnClicked;
	}

	private void ToggleButtonUnmounted(ToggleButton button)
	{
		// Unsubscribing stops a detached button from still driving this component's clicks.
		button.ToggleClicked -= OnClicked;
	}
}
