/*
 * Mechanic that can be shown on request.
 */
namespace Match3.Game.Mechanics
{
	public interface IPad : IMechanic
	{
		void Show();
	}
}
