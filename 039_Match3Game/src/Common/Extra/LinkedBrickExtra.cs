/*
 * Holds a LinkedBrick's id, level, Order and flags for links to the right and downward neighbors.
 * Constructors end in the five-argument form, and the defaults are level 1, order 1 and no links.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики LinkedBrick.\n\nA data set used to create a LinkedBrick mechanic.")]
	public class LinkedBrickExtra : MechanicExtra
	{
		public const string DefaultExtraId = "LinkedBrick";

		public LinkedBrickExtra() : this(1, 1, false, false)
		{
		}

		public LinkedBrickExtra(int level, int order, bool rightLink, bool downLink)
			: this(DefaultExtraId, level, order, rightLink, downLink)
		{
		}

		/// <summary>
		/// Derives from MechanicExtra rather than LinkedMechanicExtra, so it declares its own link
		/// flags.
		/// </summary>
		public LinkedBrickExtra(
			string extraId, int level, int order, bool rightLink, bool downLink)
			: base(extraId, level)
		{
			Order = order;
			HasLinkRight = rightLink;
			HasLinkDown = downLink;
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);

		/// <summary>
		/// Order is serialized and shown in the editor, while the two link flags below are
		/// serialized but hidden from it.
		/// </summary>
		[YuzuMember]
		public int Order { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuMember]
		[TangerineIgnore]
		public bool HasLinkRight { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuMember]
		[TangerineIgnore]
		public bool HasLinkDown { get; [System.Obsolete("Yuzu only")]set; }
	}
}
