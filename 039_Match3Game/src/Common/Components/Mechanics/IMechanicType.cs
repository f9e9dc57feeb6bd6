/*
 * Static configuration of a mechanic kind read from serialized data: icon and skin, hit strategy,
 * layout size and offset, flags for wrapping, solidity and freezing cell content, hit count,
 * removal delay and goal valueness lists. Game code builds icons and visuals from it and reads the
 * values through the getters, while each setter is marked obsolete for serializer use only.
 */
using System;
using System.Collections.Generic;
using Lime;
using Yuzu;
using Match3.Game.Common;
using Match3.Game.Common.Components.PowerUps;
using Match3.Game.Common.Extra.EntriesDescription;
using Match3.Game.Mechanics;

namespace Match3.Game.Common.Components.Mechanics
{
	// ELEMENT INTERFACE

	public interface IMechanicType
	{
		/// <summary>
		/// Uses the try pattern over the requested extra type T; the bool tells whether a default
		/// of that type exists.
		/// </summary>
		bool TryGetDefaultExtra<T>(out T extra);
		int GetDefaultTargetCount();
		ITexture BuildIcon();
		string GetSkinId();
		/// <summary>
		/// Hands out the visual and its part type components together through a single try call.
		/// </summary>
		bool TryGetVisualAndParts(out Widget visual, out IEnumerable<MechanicPartTypeComponent> partTypes);

		string IconPath { get; [Obsolete("Yuzu Only")] set; }
		IHitStrategy HitStrategy { get; [Obsolete("Yuzu Only")] set; }
		// defines how much hits mechanic can get each step in case of falling t.i. blocker
		bool LimitsDamageCapacityBySize { get; [Obsolete("Yuzu Only")] set; }
		int InteractionLayer { get; [Obsolete("Yuzu Only")] set; }
		IntVector2 SizeIntVector { get; [Obsolete("Yuzu Only")] set; }
		bool IsFixed { get; [Obsolete("Yuzu Only")] set; }
		bool IsWrapper { get; [Obsolete("Yuzu Only")] set; }
		bool IsSolid { get; [Obsolete("Yuzu Only")] set; }
		Vector2 PositionOffset { get; [Obsolete("Yuzu Only")] set; }
		Vector2 AdditionalScale { get; [Obsolete("Yuzu Only")] set; }
		int HitCount { get; [Obsolete("Yuzu Only")] set; }
		float RemoveDelay { get; [Obsolete("Yuzu Only")] set; }
		List<ValuenessEntry> Valueness { get; [Obsolete("Yuzu Only")] set; }
		List<ValuenessEntry> GoalValueness { get; [Obsolete("Yuzu Only")] set; }
		bool IsEachCellDamage { get; [Obsolete("Yuzu Only")] set; }
		bool FreezeContentAnimation { get; [Obsolete("Yuzu Only")] set; }
		bool FreezeContentMovement { get; [Obsolete("Yuzu Only")] set; }
		SerializableGoalType OwnGoalType { get; [Obsolete("Yuzu Only")] set; }
		bool IsSpawnable { get; [Obsolete("Yuzu Only")] set; }
		/// <summary>
		/// The only property here without a setter.
		/// </summary>
		Size Size { get; }
	}
}
