/*
 * Base for entries of a SpawnerGroup. Each entry registers itself with the group and subscribes to
 * its reset event when constructed, and counts its own spawns. The state check looks at weight
 * first, then at the external resolver, and only then at the subclass's iteration range. Dispose
 * undoes the subscription and the registration.
 */
using System;
using System.Diagnostics;
using Match3.Game.Common.Extra;
using Match3.Game.Common.Extra.EntriesDescription;

namespace Match3.Game.Common.Extra.SpawnEntries
{
	[DebuggerDisplay("{Display}")]
	abstract class SpawnEntry : Disposable, ISpawnerGroupItem
	{
		private readonly ISpawnResolver resolver;
		private readonly SpawnKind spawnKind;
		protected readonly int minIteration;
		protected readonly SpawnerGroup group;

		public int SpawnCount { get; private set; }

		public abstract int SpawnTarget { get; }

		public abstract bool IsMaxReached { get; }

		protected abstract SpawnState GetRangeState();

		public SpawnState State => GetState();
		public float Weight { get; }
		
		[Obsolete("For debug attribute usage only")]
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string Display => $"{State} (W:{Weight}) {spawnKind} ({GetType().Name})";
		
		protected SpawnEntry(ISpawnResolver spawnResolver, SpawnerGroup spawnerGroup, SpawnerData settings)
		{
			resolver = spawnResolver;
			spawnKind = settings.SpawnKind;
			
			minIteration = settings.Min;
			group = spawnerGroup;
			group.Register(this);
			group.Reseted += Reset;
			
			Weight = settings.Weight;
		}
		
		public SpawnKind Spawn()
		{
			// The group sums SpawnCount into a cached total that is dropped only when the
			// iteration changes, so a new spawn shows in SpawnAvailable only after the next
			// iteration step.
			SpawnCount++;
			return spawnKind;
		}


		/// <summary>
		/// Handler for the group's Reseted event; it clears the count for the new loop.
		/// </summary>
		protected virtual void Reset(int previousIteration)
		{
			SpawnCount = 0;
		}

		protected override void PerformDispose()
		{
			group.Reseted -= Reset;
			group.Unregister(this);
		}

		private SpawnState GetState() 
		{
			// A weight of zero or below ends the entry whatever the resolver or range would say.
			if (Weight <= 0)
			{
				return SpawnState.Done;
			}
			
			if (resolver.IsSpawnAllowed(spawnKind) == false)
			{
				return SpawnState.SkipByResolver;
			}

			return GetRangeState();
		}
	}
}
