/*
 * Drives item skin customization as a three-state machine (Idle, Working, Pending). The machine is
 * re-evaluated on every update, and again whenever IsEnabledDesired or the selected skin changes.
 * Customization data arrives in one of two ways: directly through SelectSkin, or through the
 * long-tap path, where the manager's request event stores candidate data and accepts the widget
 * and the ready event promotes that candidate to currentData with switching allowed. In Idle with
 * data present, it adds a select- or change-skin fragment, tells the manager to start
 * customization, and stays Working until that fragment is no longer active. Item taps are buffered
 * in tappedItem and consumed by the next state pass.
 */
using System;
using Cyvinix.Core1.Common.Registrator;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Cyvinix.Core2.Common.GameSystem;
using JetBrains.Annotations;
using Lime;
using Robot.Layer3.Common.Player;
using Robot.Layer3.Common.World.Items.Customization;
using Yuzu;

namespace Robot.Layer3.Common.World.Items
{
	public class FragmentItemInput : FragmentInput
	{
		/// <summary>
		/// Layer passed to each customization fragment created here; it is separate from the
		/// fragment layer handed to the base class.
		/// </summary>
		private readonly int visualFragmentsLayer;

		private readonly StateHelper<InputFragmentState> stateHelper;
		
		private FragmentItemCustomization activeFragment;
		/// <summary>
		/// Data of the item being customized, plus whether a tap on another item may move
		/// customization to it; reset to default when the working fragment finishes.
		/// </summary>
		private (CustomizationData Data, bool CanSwitchToAnotherItem) currentData;
		/// <summary>
		/// Filled when a long-tap request is accepted, and moved into currentData once the widget
		/// reports it is ready.
		/// </summary>
		private CustomizationData candidateData;
		/// <summary>
		/// Last tapped item, held until the next state pass; a newer tap before that pass
		/// overwrites it.
		/// </summary>
		private IStaticItem tappedItem;

		private bool isEnabledDesired;

		/// <summary>
		/// Reports the default state while detached, whatever value the helper holds.
		/// </summary>
		public override InputFragmentState InputState => IsAttached ? stateHelper.Value : default;

		public bool IsEnabledDesired
		{
			get => isEnabledDesired;
			set
			{
				if (isEnabledDesired == value) return;
				isEnabledDesired = value;
				stateHelper.ProcessState();
			}
		}
		
		public FragmentItemInput(int visualFragmentsLayer, int fragmentLayer) : base(fragmentLayer)
		{
			this.visualFragmentsLayer = visualFragmentsLayer;
			stateHelper = CreateIdleState(ProcessStateInner);
			isEnabledDesired = true;
		}

		public void SelectSkin(string itemId, bool canSwitchToAnotherItem)
		{
			if (!TryGetCustomizationData(itemId, out var data)) return;
			currentData = (data, canSwitchToAnotherItem);
			stateHelper.ProcessState();
		}
		
		/// <summary>Info about current state and customized item</summary>
		public string GetInfo() => "FragmentItemInput"
			+ $" State = {stateHelper.Value}"
			+ " CurrentData.ItemId = " + currentData.Data?.ItemId;

		protected override void OnUpdating(float delta)
		{
			base.OnUpdating(delta);
			
			stateHelper.ProcessState();
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			ItemsManager.Instance.ItemTapped += OnItemTapped;
			InteractiveItemsManager.Instance.ItemCustomizationRequested += OnCustomizationRequested;
			InteractiveItemsManager.Instance.ItemCustomizationReady += OnCustomizationReady;
		}

		protected override void OnDisappeared()
		{
			ItemsManager.Instance.ItemTapped -= OnItemTapped;
			InteractiveItemsManager.Instance.ItemCustomizationRequested -= OnCustomizationRequested;
			InteractiveItemsManager.Instance.ItemCustomizationReady -= OnCustomizationReady;
			base.OnDisappeared();
		}

		private void ProcessStateInner()
		{
			switch (stateHelper.Value)
			{
				case InputFragmentState.Idle:
					// Disabling while idle parks the machine in Pending, which returns to Idle
					// once IsEnabledDesired is set again.
					if (!IsEnabledDesired)
					{
						stateHelper.Value = InputFragmentState.Pending;
						return;
					}
	
					if (currentData.Data != null)
					{
						activeFragment = CreateCustomizationFragment(currentData.Data);
						Context.AddFragment(activeFragment, default, default, this);
						InteractiveItemsManager.Instance.StartCustomization(currentData.Data.ItemId);
						stateHelper.Value = InputFragmentState.Working;
						break;
					}

					// With nothing to customize, a tap simply picks the item.
					if (tappedItem == null) break;
					tappedItem.Pick();
					tappedItem = null;
					break;
				
				case InputFragmentState.Working:
					// The fragment went inactive, so customization is over; dropping the data
					// keeps the next Idle pass from starting it again.
					if (!activeFragment.IsActive)
					{
						currentData = default;
						stateHelper.Value = IsEnabledDesired 
							? InputFragmentState.Idle 
							: InputFragmentState.Pending;
						break;
					}
					
					if (tappedItem == null) break;
					// Taps on items whose progress has not reached their customizable threshold
					// are discarded.
					if (!tappedItem.CheckCustomizationLimitations())
					{
						tappedItem = null;
						break;
					}
					// Switching needs a different group and the switch flag: data from the
					// long-tap path can switch, while SelectSkin(id, false) stays pinned to id.
					if (!currentData.Data.ItemId.Equals(tappedItem.GetGroupId()) 
					    && currentData.CanSwitchToAnotherItem)
					{
						if (TryGetCustomizationData(tappedItem.GetGroupId(), out var data))
						{
							activeFragment =
								FragmentItemCustomization.Replace(activeFragment, CreateCustomizationFragment(data));
							currentData.Data = data;
							InteractiveItemsManager.Instance.StartCustomization(currentData.Data.ItemId);
						}
					}

					tappedItem = null;
					break;
				
				case InputFragmentState.Pending:
					if (IsEnabledDesired) 
						stateHelper.Value = InputFragmentState.Idle;
					break;
			}
		}

		private void OnItemTapped(IStaticItem itemWidget) => tappedItem = itemWidget;

		private void OnCustomizationRequested(InteractiveItemWidget itemWidget)
		{
			if (!IsEnabledDesired) return;
			var (data, canSwitchToAnotherItem) = currentData;
			// Requests are accepted only when currentData is empty and carries no switch flag.
			if (data != null || canSwitchToAnotherItem) return;

			if (!TryGetCustomizationData(itemWidget.ActualGroupId, out candidateData)) return;

			InteractiveItemsManager.Instance.AcceptCustomization(itemWidget);
		}

		private void OnCustomizationReady(InteractiveItemWidget itemWidget)
		{
			currentData = (candidateData, true);
			candidateData = null;
		}

		private void OnCustomizationCompleted()
		{
			if (currentData.Data != null)
				InteractiveItemsManager.Instance.StopCustomization(currentData.Data.ItemId);
		}

		[NotNull]
		private FragmentItemCustomization CreateCustomizationFragment([NotNull] CustomizationData data)
		{
			// Items the inventory reports as already customized get a change-skin fragment; all
			// others get a select-skin fragment.
			var customization = PlayerInventory.Instance.AlreadyCustomized(data.ItemId) 
				? (FragmentItemCustomization)new FragmentChangeSkin(visualFragmentsLayer) 
				: new FragmentSelectSkin(visualFragmentsLayer);
			customization.Completed += OnCustomizationCompleted;
			customization.FillState(data);
			return customization;
		}

		private static bool TryGetCustomizationData(string groupId, out CustomizationData data)
		{
			var result = InteractiveItemsManager.Instance.TryGetItemSkins(
				groupId, out var currentSkinId, out var itemSkins);
			
			// Data is built only on success, so it is non-null whenever true is returned.
			data = result ? new CustomizationData(groupId, currentSkinId, itemSkins) : null;
			return result;
		}
		
		[NotNull]
		private static StateHelper<InputFragmentState> CreateIdleState(Action onProcessState) 
			=> new StateHelper<InputFragmentState>(InputFragmentState.Idle, onProcessState);
	}
}
