/*
 * Settings for the SyncLinkedBrick mechanic: a linked extra with a level and right/down link
 * flags. It defaults to level 1 with neither link, and validation runs against this class's
 * default id.
 */
#region Using Directives

using Lime;

#endregion


namespace Match3.Game.Common.Extra
{
	[TangerineTooltip(
		"Набор данных, используемый для создания механики SyncLinkedBrick.\n\n" +
		"A data set used to create a SyncLinkedBrick mechanic."
	)]
	public class SyncLinkedBrickExtra : LinkedMechanicExtra
	{
		public new const string DefaultExtraId = "SyncLinkedBrick";

		public SyncLinkedBrickExtra()
			: this(1, false, false) { }

		public SyncLinkedBrickExtra(int level, bool rightLink, bool downLink)
			: this(DefaultExtraId, level, rightLink, downLink) { }

		public SyncLinkedBrickExtra(string extraId, int level, bool rightLink, bool downLink)
			: base(extraId, level, rightLink, downLink) { }

		protected override void OnValidate()
		{
			ValidateBaseExtra(DefaultExtraId);
		}
	}
}
