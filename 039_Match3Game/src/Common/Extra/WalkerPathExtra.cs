/*
 * Cell extra that describes one step of a walker path: an order plus entry and exit directions.
 * All three are serialized but hidden from the editor. The defaults are order 1 with both
 * directions Undefined.
 */
#region Using Directives

using System;
using Lime;

using YuzuMemberAttribute = Match3.Game.Common.Yuzu.YuzuMemberAttribute;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики WalkerPath.\n\n" +
		"A data set used to create a WalkerPath mechanic."
	)]
	public class WalkerPathExtra : ICellExtraData
	{
		public const string DefaultExtraId = "WalkerPath";

		private int order;
		private Direction from;
		private Direction to;
		private string extraId;

		public WalkerPathExtra()
			: this(1, Direction.Undefined, Direction.Undefined) { }

		public WalkerPathExtra(int order, Direction from, Direction to)
			: this(DefaultExtraId, order, from, to) { }

		/// <summary>
		/// The constructor stores the id as given, even if null; only the after-deserialization
		/// check fills in the default.
		/// </summary>
		public WalkerPathExtra(string extraId, int order, Direction from, Direction to)
		{
			ExtraId = extraId;
			From = from;
			To = to;
			Order = order;
		}

		/// <summary>
		/// Public rather than an explicit interface member, so callers can invoke it directly; it
		/// replaces a null or empty id with "WalkerPath".
		/// </summary>
		public void OnValidateAfterDeserialization()
		{
			if (string.IsNullOrEmpty(ExtraId))
			{
				ExtraId = DefaultExtraId;
			}
		}

		[YuzuMember, TangerineIgnore]
		public int Order
		{
			get => order;
			[Obsolete("Yuzu only")] set => order = value;
		}

		[YuzuMember, TangerineIgnore]
		public Direction From
		{
			get => from;
			[Obsolete("Yuzu only")] set => from = value;
		}

		[YuzuMember, TangerineIgnore]
		public Direction To
		{
			get => to;
			[Obsolete("Yuzu only")] set => to = value;
		}

		public string ExtraId
		{
			get => extraId;
			[Obsolete("Yuzu only")] set => extraId = value;
		}
	}
}
