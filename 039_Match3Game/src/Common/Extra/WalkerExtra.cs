/*
 * Settings for the Walker mechanic: a mechanic extra with an id, a level and an integer Order. The
 * parameterless form gives order 1 at level 1.
 */
#region Using Directives

using System;
using Lime;

using YuzuMemberAttribute = Match3.Game.Common.Yuzu.YuzuMemberAttribute;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики Walker.\n\n" +
		"A data set used to create a Walker mechanic."
	)]
	public class WalkerExtra : MechanicExtra
	{
		public new const string DefaultExtraId = "Walker";

		private int order;

		public WalkerExtra()
			: this(1) { }

		/// <summary>
		/// The level is fixed to 1 here; the single argument sets the order.
		/// </summary>
		public WalkerExtra(int order)
			: this(DefaultExtraId, 1, order) { }

		public WalkerExtra(string extraId, int level, int order)
			: base(extraId, level)
		{
			Order = order;
		}

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}

		[YuzuMember, TangerineTooltip(
			"Цвет механики.\n\n" +
			"Mechanic's color."
		)]
		public int Order
		{
			get => order;
			[Obsolete("Yuzu only")] set => order = value;
		}
	}
}
