/*
 * Groups the per-power-up settings, one Yuzu member each for hammer, cross hammer and swapper. The
 * fields have no initializer, so each stays null unless it is assigned.
 */
using System;
using Yuzu;

namespace Match3.Game.Common.Components.PowerUps.Settings
{
	public class PowerUpsSettings
	{
		private HammerSettings hammer;
		private CrossHammerSettings crossHammer;
		private SwapperSettings swapper;

		[YuzuMember]
		public HammerSettings Hammer { get => hammer; [Obsolete("Yuzu Only")] set => hammer = value; }

		[YuzuMember]
		public CrossHammerSettings CrossHammer { get => crossHammer; [Obsolete("Yuzu Only")] set => crossHammer = value; }

		[YuzuMember]
		public SwapperSettings Swapper { get => swapper; [Obsolete("Yuzu Only")] set => swapper = value; }
	}
}
