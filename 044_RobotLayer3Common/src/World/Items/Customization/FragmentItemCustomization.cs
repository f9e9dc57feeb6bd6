/*
 * Base screen for choosing an item skin, built around one FrameItemCustomization. The constructor
 * creates the frame and hooks its apply, cancel and skin-selected events. FillState stores the
 * data, lets the subclass build the slots, then marks the origin skin's slot. Picking a slot
 * previews that skin on the item. Apply sends the chosen skin to PlayerInventory.Purchase, and
 * Cancel restores the origin skin and closes the fragment. While shown, a fast-skip request from
 * an enclosing host applies the current choice at once.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils.StatesLibrary;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Robot.Layer3.Common.Player;

namespace Robot.Layer3.Common.World.Items.Customization
{
	public abstract class FragmentItemCustomization : Fragment
	{
		public event Action Completed;

		protected FrameItemCustomization CustomizationFrame { get; private set; }
		protected abstract void OnFillState(CustomizationData data);

		public FragmentItemCustomization(int fragmentLayer) : base(fragmentLayer)
		{
			isTransitionAnimated = true;
			CustomizationFrame = FrameItemCustomization.Create();
			CustomizationFrame.ApplyClicked += ApplyCustomization;
			CustomizationFrame.CancelClicked += CancelCustomization;
			// Cancel both reverts the item to its origin skin and removes the fragment.
			CustomizationFrame.CancelClicked += RemoveFromActivity;
			CustomizationFrame.SkinSelected += OnSkinSelected;
			AddNode(CustomizationFrame);
			CustomizationFrame.ExpandToContainer();
		}

		public void FillState(CustomizationData data)
		{
			// Refilling while data is already held first reverts the previous item to its origin
			// skin, so a previewed skin doesn't stay on it.
			if (customizationData != null)
			{
				CancelCustomization();
			}

			customizationData = data;
			OnFillState(data);

			// Runs after OnFillState because the slots exist only once the subclass has added
			// them.
			foreach (var skin in CustomizationFrame.Slots)
			{
				if (skin.Skin.Id.Equals(data.OriginSkinId))
				{
					skin.IsSelected = true;
					break;
				}
			}
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();

			// Finds an enclosing fast-skip host; each time it changes and reports that a fast skip
			// is required, the current choice is applied.
			currentFastSkippableHost = new DefaultNodesContextSeeker(this).FindContext<IFastSkippableHost>();
			currentFastSkippableHost?.Changed.Subscribe(ref fastSkippableHosSubscription, null, () =>
			{
				if (currentFastSkippableHost?.IsFastSkipRequired ?? false)
				{
					ApplyCustomization();
				}
			});
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();

			// Both are dropped here, so the next appearance looks up the host and subscribes
			// again.
			currentFastSkippableHost = null;
			fastSkippableHosSubscription?.Unsubscribe();
		}

		protected override void OnWillDisappear()
		{
			Completed?.Invoke();

			base.OnWillDisappear();
		}

		protected override IEnumerator<object> OnStartShowAnimation(ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>> tryGotoStateActionHolder)
		{
			yield return CustomizationFrame.Show(immediately: !isTransitionAnimated);
		}

		protected override IEnumerator<object> OnStartCloseAnimation(ValueHolderClass<Func<TransitionalVisibilityWidgetState, bool>> tryGotoStateActionHolder)
		{
			yield return CustomizationFrame.Hide(immediately: !isTransitionAnimated);
		}

		private void ApplyCustomization()
		{
			var playerInventory = PlayerInventory.Instance;
			// RemoveFromActivity is handed to Purchase as a callback, so the fragment is removed
			// only when Purchase invokes it.
			playerInventory.Purchase(customizationData.ItemId, customizationData.SelectedItemSkin, RemoveFromActivity);
		}

		private void CancelCustomization()
		{
			var itemsManager = InteractiveItemsManager.Instance;
			itemsManager.SetCustomSkin(customizationData.ItemId, customizationData.OriginSkinId);
		}

		/// <summary>
		/// Each pick becomes the skin Apply will purchase and is set on the item at once as a
		/// preview.
		/// </summary>
		private void OnSkinSelected(ItemSkin skin)
		{
			var itemsManager = InteractiveItemsManager.Instance;
			customizationData.SelectedItemSkin = skin;
			itemsManager.SetCustomSkin(customizationData.ItemId, skin.Id);
		}

		public static FragmentItemCustomization Replace(FragmentItemCustomization oldFragment, FragmentItemCustomization newFragment)
		{
			// Animation is off while the new fragment is added, so it appears without a
			// transition; the old one is reverted and removed immediately; animation is then
			// turned back on for the new fragment's later transitions.
			newFragment.isTransitionAnimated = false;
			oldFragment.Context.AddFragment(newFragment);
			oldFragment.CancelCustomization();
			oldFragment.RemoveFromActivityImmediately();
			newFragment.isTransitionAnimated = true;
			return newFragment;
		}

		private CustomizationData customizationData;

		/// <summary>
		/// Read by the show and close animations; false makes the frame jump straight to its Shown
		/// or Hidden state.
		/// </summary>
		private bool isTransitionAnimated;

		private Cyvinix.Core1.Common.Utils.IFastSkippableHost currentFastSkippableHost;

		private Cyvinix.Core1.Common.Utils.ISubscription fastSkippableHosSubscription;
	}
}
