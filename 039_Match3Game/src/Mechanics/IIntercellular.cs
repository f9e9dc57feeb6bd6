/*
 * Mechanic anchored to a cell side that accepts content hits, resets its damage, and can remove
 * one extra from a collection, reporting which.
 */
using System;
using System.Collections.Generic;
using Lime;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public interface IIntercellular : IMechanic, IDisposable, IMechanicTarget
	{
		Direction Anchor { get; }

		bool TryHit(CellContentHit hit);
		void ResetDamage();
		bool TryRemoveExtraData(ICollection<ICellExtraData> extras, out ICellExtraData removedExtra);
	}
}
