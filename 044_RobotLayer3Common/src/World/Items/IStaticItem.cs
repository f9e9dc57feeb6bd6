/*
 * Contract for a world item that is also a position conversion target. Interactions can be looked
 * up by character id and a withScene flag, as a random pick, a weight or a full list. Items are
 * blocked or reserved through a BlockContext passed by reference, and the contract also covers
 * picking, group id and customization limits.
 */
using System.Collections.Generic;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Robot.Layer3.Common.World.Characters;
using Robot.Layer3.Common.World.InteractionScenes;

namespace Robot.Layer3.Common.World.Items
{
	public interface IStaticItem : IPositionConversionTarget
	{
		bool IsAvailable();

		IInteractionData GetRandomInteraction(string characterId, bool withScene);

		int GetInteractionWeight(string characterId, bool withScene);

		List<IInteractionData> GetInteractions(string characterId, bool withScene);

		void Block(ref StaticItemsRegistry.BlockContext blockContext);

		void Reserve(ref StaticItemsRegistry.BlockContext blockContext);

		int GetInteractionsCount();

		void Pick();

		string GetGroupId();

		bool CheckCustomizationLimitations();
	}
}
