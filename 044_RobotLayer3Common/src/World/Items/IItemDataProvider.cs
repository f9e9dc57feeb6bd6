/*
 * Per-item progress and skin id lookups, each paired with subscribe and unsubscribe calls whose
 * handlers receive a string.
 */
using System;

namespace Robot.Layer3.Common.World.Items
{
	public interface IItemDataProvider
	{
		int GetProgress(string itemId);

		void SubscribeOnProgress(string itemId, Action<string> onChanged);

		void UnsubscribeOnProgress(string itemId, Action<string> onChanged);

		string GetSkinId(string itemId);

		void SubscribeOnSkin(string itemId, Action<string> onChanged);

		void UnsubscribeOnSkin(string itemId, Action<string> onChanged);
	}
}
