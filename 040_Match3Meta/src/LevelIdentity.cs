/*
 * Places a level in a city as a main index, a key-building index, or a branch sublevel under a
 * main index; TierIdentity adds the tier number that searches report.
 */
using System;

namespace Match3.Meta
{
	public class LevelIdentity
	{
		public readonly City City;
		public readonly int Index;
		public readonly int? KbIndex;
		public readonly int? Sublevel;

		public bool IsKbLevel => KbIndex != null;
		public bool IsBranchLevel => Sublevel != null;

		public LevelIdentity(City city, int index, int? sublevel, int? kbIndex)
		{
			City = city;
			Index = index;
			KbIndex = kbIndex;
			Sublevel = sublevel;
		}

		public override string ToString()
		{
			// The key-building case wins; numbers shown are 1-based, so KbIndex 2 prints "KB03"
			// and Index 4 with Sublevel 1 prints "Level 5-2".
			if (IsKbLevel) {
				return $"{City.Id} KB{KbIndex.Value + 1:00}";
			} else if (IsBranchLevel) {
				return $"{City.Id} Level {(Index + 1)}-{(Sublevel.Value + 1)}";
			} else {
				return $"{City.Id} Level {(Index + 1)}";
			}
		}
	}

	public class TierIdentity : LevelIdentity
	{
		public readonly int Tier;

		/// <summary>
		/// kbIndex comes before sublevel here, and the two are swapped when passed to the base
		/// constructor.
		/// </summary>
		public TierIdentity(City city, int index, int? kbIndex, int? sublevel, int tier = 0)
			: base(city, index, sublevel, kbIndex)
		{
			Tier = tier;
		}
	}
}
