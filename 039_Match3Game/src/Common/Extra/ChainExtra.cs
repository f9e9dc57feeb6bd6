/*
 * Holds the chain mechanic's id, its level and whether the chained item takes damage when the
 * chain dies. Constructors funnel into the three-argument form, and the parameterless one gives
 * level 1 with DieWithItem false.
 */
using Yuzu;
using Lime;

namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики Chain.\n\nA data set used to create a Chain mechanic.")]
	public class ChainExtra : MechanicExtra
	{
		public const string LegacyExtraId = "Chain";
		public const string DefaultExtraId = "StrongChain";

		public ChainExtra() : this(1, false)
		{
		}

		public ChainExtra(int level, bool dieWithItem)
			: this(DefaultExtraId, level, dieWithItem)
		{
		}

		public ChainExtra(string extraId, int level, bool dieWithItem)
			: base(extraId, level)
		{
			DieWithItem = dieWithItem;
		}

		/// <summary>
		/// After loading, a blank id becomes DefaultExtraId ("StrongChain"), not LegacyExtraId.
		/// </summary>
		protected override void OnValidate() => ValidateBaseExtra(DefaultExtraId);

		[YuzuMember]
		[TangerineTooltip(
			"В случае разрушения механики, скованный ей элемент тоже получит урон."
			+ "\n\nIn case of mechanic dying, concluded element will take damage.")]
		public bool DieWithItem { get; [System.Obsolete("Yuzu only")]set; }
	}
}
