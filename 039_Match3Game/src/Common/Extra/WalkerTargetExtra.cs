/*
 * Settings for the WalkerTarget mechanic: a mechanic extra with an id, a level and an Order. It
 * defaults to level 1 and order 1, and Order is serialized but hidden from the editor.
 */
#region Using Directives

using System;
using Lime;

using YuzuMemberAttribute = Match3.Game.Common.Yuzu.YuzuMemberAttribute;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики WalkerTarget.\n\n" +
		"A data set used to create a WalkerTarget mechanic."
	)]
	public class WalkerTargetExtra : MechanicExtra
	{
		public new const string DefaultExtraId = "WalkerTarget";


		private int order;

		public WalkerTargetExtra()
			: this(1, 1) { }

		public WalkerTargetExtra(int level, int order)
			: this(DefaultExtraId, level, order) { }

		public WalkerTargetExtra(string extraId, int level, int order)
			: base(extraId, level)
		{
			Order = order;
		}

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}

		[YuzuMember, TangerineIgnore]
		public int Order
		{
			get => order;
			[Obsolete("Yuzu only")] set => order = value;
		}
	}
}
