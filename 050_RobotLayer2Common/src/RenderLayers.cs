namespace Robot.Layer2.Common
{
	/// <summary>
	/// The named render layers of the game, the list RenderLayerComponent offers. The values are
	/// the layers the game's code sets: the world, the match3 board elements (as Match3Environment
	/// hands them to the board) and the frames above them.
	/// </summary>
	public static class RenderLayers
	{
		public const int World = 15;
		public const int Match3Common = 21;
		public const int Match3FlyingMarbleShadow = 22;
		public const int Match3FlyingMarble = 23;
		public const int Match3Scores = 24;
		public const int Match3DialogTutorial = 24;
		public const int Match3FlyingKite = 24;
		public const int Match3Compliment = 25;
		public const int Match3ChainBreakEffect = 28;
		public const int Match3PowerUpEffect = 28;
		public const int Match3OverMixerSwap = 29;
		public const int Match3ScoresOverPowerUpEffect = 29;
		public const int Match3DialogTutorialHighlight = 30;
		public const int ItemCustomization = 50;
		public const int Match3DialogResBar = 60;
	}
}
