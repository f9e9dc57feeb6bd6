/*
 * Settings for the TrashInnateLevelOne mechanic that hold only an id and a level. The
 * parameterless form gives level 1, and validation uses this class's own default id.
 */
#region Using Directives

using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики TrashInnateLevel.\n\n" +
		"A data set used to create a TrashInnateLevel mechanic."
	)]
	public class TrashInnateLevelOneExtra : MechanicExtra
	{
		public new const string DefaultExtraId = "TrashInnateLevelOne";

		public TrashInnateLevelOneExtra()
			: this(1) { }

		public TrashInnateLevelOneExtra(int level)
			: this(DefaultExtraId, level) { }

		public TrashInnateLevelOneExtra(string extraId, int level)
			: base(extraId, level) { }

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}
	}
}
