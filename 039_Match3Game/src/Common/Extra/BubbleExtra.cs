using Lime;

namespace Match3.Game.Common.Extra
{
	/// <summary>
	/// Набор данных, используемый для создания механики Bubble.
	/// A data set used to create a Bubble mechanic.
	/// </summary>
	[TangerineTooltip("Набор данных, используемый для создания механики Bubble.\n\nA data set used to create a Bubble mechanic.")]
	public class BubbleExtra : MechanicExtra
	{
		public const string DefaultExtraId = "Bubble";

		/// <summary>
		/// With no arguments the extra defaults to the "Bubble" id at level 1.
		/// </summary>
		public BubbleExtra() : this(level: 1) { }

		public BubbleExtra(int level) : this(DefaultExtraId, level) { }

		public BubbleExtra(string extraId, int level) : base(extraId, level) { }

		/// <summary>
		/// Validation always checks against "Bubble", even when a different id was passed to the
		/// constructor.
		/// </summary>
		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}
	}
}
