/*
 * Records a CoverFold mechanic as a pair of directions, From and To, that are serialized but
 * hidden in the editor. Level is 1 for every constructor, since none takes one.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip("Набор данных, используемый для создания механики CoverFold.\n\nA data set used to create a CoverFold mechanic.")]
	public class CoverFoldExtra : MechanicExtra
	{
		public const string DefaultExtraId = "CoverFold";

		/// <summary>
		/// Both directions default to Direction.Undefined, and nothing here checks that From and To
		/// are defined or differ.
		/// </summary>
		public CoverFoldExtra() : this(Direction.Undefined, Direction.Undefined)
		{
		}

		public CoverFoldExtra(Direction from, Direction to)
			: this(DefaultExtraId, from, to)
		{
		}

		public CoverFoldExtra(string extraId, Direction from, Direction to)
			: base(extraId, 1)
		{
			From = from;
			To = to;
		}

		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);

		[YuzuMember]
		[TangerineIgnore]
		public Direction From { get; [System.Obsolete("Yuzu only")]set; }

		[YuzuMember]
		[TangerineIgnore]
		public Direction To { get; [System.Obsolete("Yuzu only")]set; }
	}
}
