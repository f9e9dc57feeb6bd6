/*
 * Abstract base that adds two serialized, editor-hidden flags, HasLinkRight and HasLinkDown, to
 * the id and level. It does not implement OnValidate, so each concrete subclass must supply it.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механик типа CellBlockerLinked.\n\nA data set used to create mechanics of CellBlockerLinked type.")]
	public abstract class LinkedMechanicExtra : MechanicExtra
	{
		protected LinkedMechanicExtra(
			string extraId, int level, bool rightLink, bool downLink)
			: base(extraId, level)
		{
			HasLinkRight = rightLink;
			HasLinkDown = downLink;
		}

		[YuzuMember]
		[TangerineIgnore]
		public bool HasLinkRight { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuMember]
		[TangerineIgnore]
		public bool HasLinkDown { get; [System.Obsolete("Yuzu only")]set; }
	}
}
