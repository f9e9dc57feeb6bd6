/*
 * Ties the base tutorial to one generic host controller. Each availability, readiness and KB
 * question goes to TutorialTypeExtensions for the same Match3Context type, with the host's Context
 * and the host itself as arguments. IsKBTutorialAllowed asks the host's extension instead.
 */
using Lime;

namespace Match3.Game.Tutorial
{
	public class InGameTutorial<Match3Context, BoostersContext, PowerUpsContext> : InGameTutorial
	{
		/// <summary>
		/// Kept with its full generic type so that Context can be read as a Match3Context.
		/// </summary>
		private readonly Match3HostController<Match3Context, BoostersContext, PowerUpsContext> gameScreen;

		internal InGameTutorial(Frame frame, PlayBoard board, Match3HostController<Match3Context, BoostersContext, PowerUpsContext> gameScreen) : base(frame, board, gameScreen)
		{
			this.gameScreen = gameScreen;
		}

		protected override bool IsReadyToAppear(TutorialType type)
		{
			return TutorialTypeExtensions<Match3Context>.IsReadyToAppear(type, gameScreen.Context, gameScreen);
		}

		protected override bool IsAvailable(TutorialType type)
		{
			return TutorialTypeExtensions<Match3Context>.IsAvailable(type, gameScreen.Context, gameScreen);
		}

		protected override bool IsAllowedKB(TutorialType type)
		{
			return TutorialTypeExtensions<Match3Context>.IsAllowedKB(type, gameScreen.Context, gameScreen);
		}

		protected override bool IsKBTutorialAllowed()
		{
			return gameScreen.@extension.IsKbTutorialAllowed(gameScreen.Context);
		}
	}
}
