/*
 * Defines a plague blocker that can spread in a direction or grow a level, each through an
 * optional animation whose end completes the step. ExpandTo raises Expanding, sets an in-progress
 * flag, and raises Expanded when the grow animation stops. BreakMechanic waits on that flag, so
 * breaking does not finish while an expansion is still running. Event handlers are dropped on
 * dispose before the base disposal.
 */
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Match3.Game.Common;
using Match3.Game.Common.Components.Mechanics;
using Match3.Game.Common.Extra;
using Match3.Game.Mechanics.CellMechanic;

namespace Match3.Game.Mechanics
{
	public static partial class MechanicFactory
	{
		private class Plague : Blocker, IPlague
		{
			private bool isExpanding;
			public static readonly object Id = new object();

			public event PlagueHitHandler Hit;
			public event PlagueExpandHandler Expanding;
			public event PlagueExpandHandler Expanded;
			public override object KindId => Id;
			public override BoardLayer BoardLayer => BoardLayer.Plague;

			public Plague(Node container, IMechanicType type, PlagueExtra extra) : base(container, type, extra.Level, true)
			{
				// A null strategy makes each cell clone its own; otherwise every cell shares this
				// one.
				var strategy = IsEachCellDamage ? null : type.HitStrategy.Clone();
				for (var y = 0; y < Size.Height; y++) {
					for (var x = 0; x < Size.Width; x++) {
						var cellStrategy = strategy ?? type.HitStrategy.Clone();
						RegisterPart(new CellContent(cellStrategy, IsSolid), new IntVector2(x, y));
					}
				}
			}

			public void ExpandTo(Direction direction)
			{
				ThrowIfDisposed();
				Expanding?.Invoke(this, direction);
				isExpanding = true;
				// The animation state name is "Grow" followed by the direction's name; when it
				// cannot run, OnGrown is called at once so Expanded still fires and the flag is
				// cleared.
				var stateName = "Grow" + direction;
				if (Animations.TryRunOrDefault(Visual, stateName, "Start", out var animation)) {
					animation.SubscribeStopped(OnGrown);
				} else {
					OnGrown();
				}

				void OnGrown()
				{
					isExpanding = false;
					Expanded?.Invoke(this, direction);
				}
			}

			public void GrowUp()
			{
				ThrowIfDisposed();
				if (TryRunVisualState(Level, Level + 1, out var animation)) {
					animation.SubscribeStopped(OnGrown);
				} else {
					OnGrown();
				}

				// Level rises only after the grow animation stops, or at once when there is no
				// animation.
				void OnGrown() => ++Level;
			}

			protected override bool OnPartHit(ICellContent sender, CellContentHit hit)
			{
				// Hit listeners hear only of hits the base accepted.
				if (!base.OnPartHit(sender, hit)) {
					return false;
				}
				Hit?.Invoke(hit);
				return true;
			}
			
			protected override void BreakMechanic(int fromLevel, Animation animation)
			{
				RaiseBreak(animation, fromLevel);
				var isAnimationDone = false;
				// The delayed task below checks this flag together with isExpanding, holding
				// RaiseBroken back until the break animation is done and no expansion is in
				// progress.
				Animations.ScheduleOrCallSafe(animation, () => {
					isAnimationDone = true;
				});
				// should be a compound task, because RaiseBroken may cause mechanic disposing
				Visual.Tasks.Add(Task.Delay(() => isExpanding || !isAnimationDone, RaiseBroken));
			}

			protected override void PerformDispose()
			{
				// Clearing the events drops the references to subscribers before the base disposal
				// runs.
				Hit = null;
				Expanding = null;
				Expanded = null;
				base.PerformDispose();
			}

			private class CellContent : GenericCellContent<PlagueExtra>
			{
				public CellContent(IHitStrategy strategy, bool isSolid) : base(Id, strategy, isSolid)
				{
				}
			}
		}
	}
}
