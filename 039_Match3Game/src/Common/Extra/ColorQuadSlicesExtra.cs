/*
 * Keeps a ColorQuadSlices mechanic's id, level and the ordered color indices of its elements. Each
 * constructor routes through the three-argument form, and the defaults are level 1 with no colors.
 */
using System.Collections.Generic;
using System.Linq;
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики ColorQuadSlices.\n\nA data set used to create a ColorQuadSlices mechanic.")]
	public class ColorQuadSlicesExtra : MechanicExtra
	{
		public const string DefaultExtraId = "ColorQuadSlices";

		public ColorQuadSlicesExtra() : this(1, System.Array.Empty<int>())
		{
		}

		public ColorQuadSlicesExtra(int level, IEnumerable<int> colors)
			: this(DefaultExtraId, level, colors)
		{
		}

		public ColorQuadSlicesExtra(string extraId, int level, IEnumerable<int> colors)
			: base(extraId, level)
		{
			// ToList copies the sequence, so later changes to the caller's collection don't reach
			// OrderedKinds. A null colors argument throws ArgumentNullException.
			OrderedKinds = colors.ToList();
		}

		protected override void OnValidate() =>
			ValidateBaseExtra(DefaultExtraId);

		[YuzuRequired]
		[TangerineTooltip("Цвета элементов механики.\n\nColors of the mechanic's elements.")]
		public List<int> OrderedKinds { get; [System.Obsolete("Yuzu Only")]set; }
	}
}
