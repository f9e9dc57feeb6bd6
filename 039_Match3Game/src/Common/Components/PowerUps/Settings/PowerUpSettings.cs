/*
 * Settings shared by every power-up and loaded through Yuzu: an id, the legacy type, whether the
 * board is locked while the power-up runs, and whether it can be used during a turn. PowerUp reads
 * LockBoardControl when it starts and finishes its routine.
 */
using System;
using Yuzu;

namespace Match3.Game.Common.Components.PowerUps.Settings
{
	public class PowerUpSettings
	{
		private string id;
		private PowerUpType legacyType;
		private bool lockBoardControl;
		private bool availableDuringTurn;

		[YuzuMember]
		public string Id { get => id; [Obsolete("Yuzu Only")] set => id = value; }

		[YuzuMember]
		public PowerUpType LegacyType { get => legacyType; [Obsolete("Yuzu Only")] set => legacyType = value; }

		[YuzuMember]
		public bool LockBoardControl { get => lockBoardControl; [Obsolete("Yuzu Only")] set => lockBoardControl = value; }

		[YuzuMember]
		public bool AvailableDuringTurn { get => availableDuringTurn; [Obsolete("Yuzu Only")] set => availableDuringTurn = value; }
	}
}
