/*
 * Settings for the TrashInnateLevelTwo mechanic that hold only an id and a level. The
 * parameterless form gives level 2, and validation uses this class's own default id.
 */
#region Using Directives

using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики TrashInnateLevelTwo.\n\n" +
		"A data set used to create a TrashInnateLevelTwo mechanic."
	)]
	public class TrashInnateLevelTwoExtra : MechanicExtra
	{
		public new const string DefaultExtraId = "TrashInnateLevelTwo";

		public TrashInnateLevelTwoExtra()
			: this(2) { }

		public TrashInnateLevelTwoExtra(int level)
			: this(DefaultExtraId, level) { }

		public TrashInnateLevelTwoExtra(string id, int level)
			: base(id, level) { }

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}
	}
}
