/*
 * A popup shown before a match-3 level. It shows the level name and goals, keeps the set of
 * prelevel boosters the player has selected, and starts or leaves the level through Match3Manager.
 * Create builds an instance with the game provider and replay flag, then loads the scene asset
 * with it and casts the result. OnBuilt fills the referenced holders and picks the Default or
 * Match3 popup state. OnAppeared subscribes to the manager, the inventory and a fast-skip host
 * found in context, and OnDisappeared drops those subscriptions again.
 */
using Robot.Layer3.Common.Common;
using Robot.Layer3.Common.Match3Game;
using Robot.Layer3.Common.Player;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Robot.Layer3.Common.Fragments.Match3
{
	public class FragmentMatch3Start : PopupFragment, IContextSeeker, IMatch3PrelevelBoosterItemsContext
	{
		enum PopupState
		{
			Default,
			Match3
		}

		const string AssetPath = "Group_Match3/Assets_Fragments/Scenes/FragmentMatch3StartPopup";

		/// <summary>
		/// Booster items toggle entries through IsSelected and SetSelected; starting the level
		/// passes a copy, so later toggles do not change the parameters already sent.
		/// </summary>
		private readonly HashSet<Match3PrelevelBoosterType> selectedBoosterTypes = new HashSet<Match3PrelevelBoosterType>();
		private string asm = "Group_Match3/Assets_GUI/Scenes/PrelevelBoosterItem";
		/// <summary>
		/// Null when the object comes from the parameterless constructor, which is why OnBuilt
		/// returns early in that case.
		/// </summary>
		private readonly Match3GameProvider gameProvider;
		private readonly bool isReplay;
		private IFastSkippableHost? currentFastSkippableHost;
		private ISubscription? fastSkippableHostSubscription;

		#region Context

		/// <summary>
		/// Looks first through the base lookup and then through the game provider, and returns
		/// default when neither yields a match.
		/// </summary>
		C IContextSeeker.FindContext<C>(Func<C, bool>? predicate, HashSet<object>? analyzedObjects)
		{
			if (BaseFindContext(predicate, analyzedObjects) is { } result0)
			{
				return result0;
			}

			if (ContextSeeker.AnalyzeObject(gameProvider, predicate, analyzedObjects, out var result1))
			{
				return result1;
			}

			return default;
		}

		#endregion

		private readonly LimeReferenceHelper<Widget> buttonDisagreeReferenceHelper;
		private readonly LimeReferenceHelper<Widget> buttonStartReferenceHelper;
		private readonly LimeReferenceHelper<Widget> goalsHolderReferenceHelper;
		private readonly LimeReferenceHelper<ITextAcceptor> levelNameReferenceHelper;
		private readonly SelectAnimationsHelper<PopupState> selectAnimationHelper;

#pragma warning disable CS0612, CS0618

		[Obsolete("Yuzu Only")]
		public FragmentMatch3Start()
		{
			// Maps the two popup states to the marker names "Default" and "Match3"; the marker
			// properties below let the editor remap them.
			selectAnimationHelper = new SelectAnimationsHelper<PopupState>(
				owner: this,
				animationId: "PopupState",
				markers: new (PopupState, string)[]
				{
					(PopupState.Default, "Default"),
					(PopupState.Match3, "Match3"),
				});

			// Every reference starts with an empty path; the real targets arrive through the
			// property setters, which sync with the deserialized values.
			buttonDisagreeReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative);
			buttonStartReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative);
			goalsHolderReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative);
			levelNameReferenceHelper = new LimeReferenceHelper<ITextAcceptor>(this, "", ReferenceTargetPathTypeEnum.Relative, false, true);
		}

#pragma warning restore CS0612, CS0618

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на виджет закрытия фрагмента.\nLink to Widget of fragment closed.")]
		public LimeReferenceHelper<Widget> ButtonDisagreeReference
		{
			get
			{
				return buttonDisagreeReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				buttonDisagreeReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на виджет холдер целей уровня.\nLink to Widget holder of level goals.")]
		public LimeReferenceHelper<Widget> GoalsHolderReference
		{
			get
			{
				return goalsHolderReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				goalsHolderReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на ITextAcceptor названия м3 уровня.\nLink to ITextAcceptor of m3 level name.")]
		public LimeReferenceHelper<ITextAcceptor> LevelNameReference
		{
			get
			{
				return levelNameReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				levelNameReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltip("Ссылка на виджет старта м3 активити.\nLink to Widget of start m3 activity.")]
		public LimeReferenceHelper<Widget> ButtonStartReference
		{
			get
			{
				return buttonStartReferenceHelper;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				buttonStartReferenceHelper.SyncSetWith(value);
			}
		}

		[YuzuMember, TangerineStaticProperty, TangerineTooltipAttribute("Путь к сцене с экземпляром кнопки с изображение бустера\n\nThe path to the scene with an instance of the button with the the booster icon")]
		public string Match3PrelevelBoosterItemWidgetPath
		{
			get
			{
				return asm;
			}
			[Obsolete("Yuzu Only")]
			set
			{
				asm = value;
			}
		}

		[YuzuMember, TangerineDropDownListPropertyEditor("TangerineListCustomAnimationIds"), TangerineStaticProperty, Obsolete("Yuzu Only")]
		public string AnimationPopupState
		{
			get
			{
				return selectAnimationHelper.DisplayAnimationId;
			}
			set
			{
				// Uses the Try variant, so a value the helper rejects does not replace the current
				// animation id.
				selectAnimationHelper.TryChangeDisplayAnimationId(value);
			}
		}

		[YuzuMember, TangerineDropDownListPropertyEditor("TangerineListCustomMarkerIds"), TangerineStaticProperty]
		public string DefaultPopupStateMarkerId
		{
			get
			{
				return selectAnimationHelper.GetMarkerId(PopupState.Default);
			}
			[Obsolete("Yuzu Only")]
			set
			{
				selectAnimationHelper.SetMarkerId(PopupState.Default, value);
			}
		}
		[YuzuMember, TangerineDropDownListPropertyEditor("TangerineListCustomMarkerIds"), TangerineStaticProperty]
		public string Match3PopupStateMarkerId
		{
			get
			{
				return selectAnimationHelper.GetMarkerId(PopupState.Match3);
			}
			[Obsolete("Yuzu Only")]
			set
			{
				selectAnimationHelper.SetMarkerId(PopupState.Match3, value);
			}
		}

		public IEnumerable<(string, object)> TangerineListCustomAnimationIds()
		{
			return selectAnimationHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string, object)> TangerineListCustomMarkerIds()
		{
			// Leaves out the empty marker, so each popup state has to be mapped to a real marker.
			return selectAnimationHelper.TangerineListMarkerIds(includeEmptyMarker: false);
		}

		/// <summary>
		/// Chains to this() so the helpers exist before Resetup gets attach and detach callbacks:
		/// the disagree button pops the level and the start button activates it.
		/// </summary>
		FragmentMatch3Start(Match3GameProvider gameProvider, bool isReplay) : this()
		{
			this.gameProvider = gameProvider;
			this.isReplay = isReplay;

			buttonDisagreeReferenceHelper.Resetup((widget) =>
			{
				widget.Clicked += Match3Manager.Instance.PopLevel;
			}, (widget) =>
			{
				widget.Clicked -= Match3Manager.Instance.PopLevel;
			});

			buttonStartReferenceHelper.Resetup((widget) =>
			{
				widget.Clicked += OnMainActionButtonClicked;
			}, (widget) =>
			{
				widget.Clicked -= OnMainActionButtonClicked;
			});
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			// Lets the popup itself receive hit tests.
			HitTestTarget = true;

			if (gameProvider == null)
			{
				return;
			}

			foreach (Widget goalsHolder in goalsHolderReferenceHelper.EnumerateReferencedInstances())
			{
				// Clears whatever nodes the scene asset put in each holder, so only the goal
				// widgets added below remain.
				goalsHolder.Nodes.Clear();
			}

			foreach (var levelNameAcceptor in levelNameReferenceHelper.EnumerateReferencedInstances())
			{
				levelNameAcceptor.Text = gameProvider.LevelLabel;
			}
			
			// A replay shows the Match3 marker, while a first attempt shows Default.
			selectAnimationHelper.TryRunAnimation(isReplay ? PopupState.Match3 : PopupState.Default);

			// With 3 goals and 2 holders, this loop creates and adds 6 goal widgets.
			foreach (Match3GoalItem goalItem in gameProvider.LevelInfo.Goals.GetItems())
			{
				// One widget per goal and holder, as a widget has only one parent.
				foreach (Widget goalsHolder in goalsHolderReferenceHelper.EnumerateReferencedInstances())
				{
					var goalItemWidget = Match3GoalItemWidget.Create();
					goalsHolder.AddNode(goalItemWidget);
					goalItemWidget.SetGoalItem(goalItem);
				}
			}
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();

			// With auto-start on, the level is activated right away, before the subscriptions
			// below are made.
			if(gameProvider.IsAutoStartLevel)
			{
				OnMainActionButtonClicked();
			}
			Match3Manager.Instance.Subscribe(CheckAutoStartLevel);
			PlayerInventory.Instance.Subscribe(FillState);
			currentFastSkippableHost = new DefaultNodesContextSeeker(this).FindContext<IFastSkippableHost>();
			// Keeps the subscription in a field so OnDisappeared can cancel it; once the host asks
			// for a fast skip, the popup leaves through OnEscape, which pops the level.
			currentFastSkippableHost?.Changed.Subscribe(ref fastSkippableHostSubscription, onChanged: () =>
			{
				if (currentFastSkippableHost?.IsFastSkipRequired is true)
				{
					OnEscape();
				}
			});
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			Match3Manager.Instance.Unsubscribe(CheckAutoStartLevel);
			PlayerInventory.Instance.Unsubscribe(FillState);
			// Clears the host first, so a late change callback sees null and does not escape.
			currentFastSkippableHost = null;
			fastSkippableHostSubscription?.Unsubscribe();
		}

		protected override void OnEscape()
		{
			Match3Manager.Instance.PopLevel();
		}

		void CheckAutoStartLevel()
		{
			// Removes the popup at once only when auto-start is on, the manager is not in its
			// Preview state and the popup is still showing; in every other case nothing happens.
			if (gameProvider.IsAutoStartLevel == false ||
				Match3Manager.Instance.CurrentState == Match3Manager.State.Preview ||
				VisibilityState != Cyvinix.Core1.Common.Utils.StatesLibrary.TransitionalVisibilityWidgetState.IsShowing)
			{
				return;
			}
			RemoveFromActivityImmediately();
		}

		void OnMainActionButtonClicked()
		{
			Match3Manager.Instance.ActivateLevel(new Match3StartParameters(new HashSet<Match3PrelevelBoosterType>(selectedBoosterTypes)));
		}

		void FillState()
		{
		}

		bool IMatch3PrelevelBoosterItemsContext.IsSelected(Match3PrelevelBoosterType boosterType)
		{
			return selectedBoosterTypes.Contains(boosterType);
		}

		/// <summary>
		/// Selection is kept in a set, so adding a selected booster again or removing one that is
		/// absent changes nothing.
		/// </summary>
		void IMatch3PrelevelBoosterItemsContext.SetSelected(Match3PrelevelBoosterType boosterType, bool selected)
		{
			if(selected)
			{
				selectedBoosterTypes.Add(boosterType);
			}
			else
			{
				selectedBoosterTypes.Remove(boosterType);
			}
		}

		/// <summary>
		/// The new instance carries the provider and replay flag into the load; the result is cast
		/// back to this type.
		/// </summary>
		public static FragmentMatch3Start Create(Match3GameProvider metaLevelInfo, bool isReplay = false)
		{
			var source = new FragmentMatch3Start(metaLevelInfo, isReplay);

			Node widget = Node.Load<FragmentMatch3Start>(AssetPath, source);
			return (FragmentMatch3Start) widget;
		}
	}
}
