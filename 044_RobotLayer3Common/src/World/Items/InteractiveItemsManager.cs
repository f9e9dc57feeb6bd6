/*
 * Single registry of interactive item widgets grouped by group id, created once through Activate.
 * It re-raises the widgets' static customization events as instance events, and relays start/stop
 * customization and skin changes to the widgets of a group. Skins are read from a visible widget
 * that has any. Group subscriptions are wired to the data provider's progress and skin
 * notifications, and OnFillValue copies the provider's progress and skin id into a widget.
 */
using System;
using System.Collections.Generic;
using Cyvinix.Core1.Common.Registrator;
using JetBrains.Annotations;
using Lime;

namespace Robot.Layer3.Common.World.Items
{
	[PublicAPI]
	public class InteractiveItemsManager : SubscribableGroupRegistrator<string, InteractiveItemWidget>
	{
		public static InteractiveItemsManager Instance { get; private set; }
		
		private readonly IItemDataProvider dataProvider;

		/// <summary>
		/// Subscribes to the static widget events; Activate permits only one instance.
		/// </summary>
		private InteractiveItemsManager(IItemDataProvider itemDataProvider)
		{
			dataProvider = itemDataProvider;
			InteractiveItemWidget.CustomizationRequested += RaiseItemCustomizationRequested;
			InteractiveItemWidget.CustomizationReady += RaiseItemCustomizationReady;
		}
		
		public void AcceptCustomization(InteractiveItemWidget itemWidget)
		{
			itemWidget.ScheduleCustomization();
		}

		public void StartCustomization(string groupId)
		{
			ProcessValue(groupId, widget => widget.StartCustomization());
		}

		public void StopCustomization(string groupId)
		{
			ProcessValue(groupId, widget => widget.StopCustomization());
		}

		public event Action<InteractiveItemWidget> ItemCustomizationRequested;
		public event Action<InteractiveItemWidget> ItemCustomizationReady;

		/// <summary>
		/// Null or empty group ids fail immediately, with both outputs null.
		/// </summary>
		public bool TryGetItemSkins(string groupId, out string currentSkinId, out IEnumerable<ItemSkin> itemSkins)
		{
			if (string.IsNullOrEmpty(groupId))
			{
				currentSkinId = null;
				itemSkins = null;
				return false;
			}
			
			string obtainedSkinId = null;
			IEnumerable<ItemSkin> obtainedSkins = null;

			// The callback accepts only a visible widget with at least one skin, capturing its
			// current skin id and skin list.
			var processor = new FirstItemProcessor(itemWidget =>
			{
				if (itemWidget.Visible && itemWidget.Skins.Count > 0)
				{
					obtainedSkinId = itemWidget.SkinId;
					obtainedSkins = itemWidget.Skins;
					return true;
				}

				return false;
			});
			
			ProcessValue(groupId, processor.Process);

			currentSkinId = obtainedSkinId;
			itemSkins = obtainedSkins;
			// The outputs stay null unless some widget was accepted.
			return processor.IsItemProcessed;
		}

		public void SetCustomSkin(string groupId, string skinId)
		{
			ProcessValue(groupId, item => item.SkinId = skinId);
		}

		protected override void OnSubscribe(string groupId, Action<string> actionToSubscribe)
		{
			dataProvider.SubscribeOnProgress(groupId, actionToSubscribe);
			dataProvider.SubscribeOnSkin(groupId, actionToSubscribe);
		}

		protected override void OnUnsubscribe(string groupId, Action<string> actionToUnsubscribe)
		{
			dataProvider.UnsubscribeOnProgress(groupId, actionToUnsubscribe);
			dataProvider.UnsubscribeOnSkin(groupId, actionToUnsubscribe);
		}

		protected override void OnFillValue(string groupId, InteractiveItemWidget item)
		{
			item.Progress = dataProvider.GetProgress(groupId);
			item.SkinId = dataProvider.GetSkinId(groupId);
		}

		private void RaiseItemCustomizationRequested(InteractiveItemWidget itemWidget)
		{
			ItemCustomizationRequested?.Invoke(itemWidget);
		}
		
		private void RaiseItemCustomizationReady(InteractiveItemWidget itemWidget)
		{
			ItemCustomizationReady?.Invoke(itemWidget);
		}

		public static void Activate(IItemDataProvider itemDataProvider)
		{
			// A second activation throws instead of replacing the live instance.
			if (Instance != null)
				throw new InvalidOperationException("InteractiveItemsManager already activated");

			Instance = new InteractiveItemsManager(itemDataProvider);
		}
	}
}
