/*
 * Mechanic that moves in a direction, raising take-off and landing events, and can be freed.
 */
namespace Match3.Game.Mechanics
{
	public interface ICrawler : IMechanic
	{
		event CrawlerFlyHandler TakingOff;
		event CrawlerFlyHandler Landing;

		void Move(Direction direction);
		void Free();
	}
}
