/*
 * Settings for the Trash mechanic that hold only an id and a level. The parameterless form gives
 * level 1, and validation uses this class's default id.
 */
#region Using Directives

using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики Trash.\n\n" +
		"A data set used to create a Trash mechanic."
	)]
	public class TrashExtra : MechanicExtra
	{
		public new const string DefaultExtraId = "Trash";

		public TrashExtra()
			: this(1) { }

		public TrashExtra(int level)
			: this(DefaultExtraId, level) { }

		public TrashExtra(string extraId, int level)
			: base(extraId, level) { }

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}
	}
}
