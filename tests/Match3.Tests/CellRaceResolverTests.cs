using Lime;
using Match3.Game;
using Match3.Game.Common;
using Xunit;

namespace Match3.Tests
{
	public class CellRaceResolverTests
	{
		[Fact]
		public void ExpiredReservationDoesNotRefuseTheCell()
		{
			var frame = new Frame();
			var resolver = new CellRaceResolver(frame);
			var cell = new IntVector2(2, 3);
			var damage = CellRaceLockTag.CreateForDamage();

			Assert.True(resolver.TryReserve(cell, 0.05f, CellRaceLockTag.CreateForContent()));
			Assert.False(resolver.TryReserve(cell, 0.05f, damage));

			// Once the content's time is over, the cell is free for a damage race again.
			frame.Update(0.1f);
			Assert.True(resolver.TryReserve(cell, 0.05f, damage));
		}
	}
}
