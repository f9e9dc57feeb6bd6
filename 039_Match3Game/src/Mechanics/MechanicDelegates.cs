/*
 * Delegate types for mechanic events: movement and expansion notices, plague hits, crawler flight,
 * and color requests and spawning for color damagers.
 */
using Yuzu;
using System.Collections.Generic;
using System.ComponentModel;
using Lime;
using Match3.Game.Common;

namespace Match3.Game.Mechanics
{
	/// <summary>
	/// Moving handlers get CancelEventArgs, so a subscriber can set Cancel on the shared args
	/// object.
	/// </summary>
	public delegate void MovingHardTrashMoveHandler(IMovingHardTrash movingHardTrash, Direction direction, CancelEventArgs eventArgs);

	public delegate void PlagueHitHandler(Mechanics.CellMechanic.CellContentHit hit);

	public delegate void PlagueExpandHandler(IPlague source, Direction direction);

	public delegate void WalkerMovingHandler(IWalker walker, Direction direction, CancelEventArgs eventArgs);
	public delegate void WalkerMovedHandler(IWalker walker, Direction direction);
	public delegate void CrawlerFlyHandler(ICrawler crawler, Direction direction);

	/// <summary>
	/// Color requests return values, unlike the void notifications around them.
	/// </summary>
	public delegate IReadOnlyCollection<ItemKind> RequestAvailableColorsHandler();
	public delegate ItemKind RequestRandomColorGroupHandler(ItemKind randomColor);
	public delegate void SpawnColorHandler(IColorDamager sender, ItemKind selectedColor);
	public delegate void StopSpawnHandler(IColorDamager sender);
}
