/*
 * Collects the mechanic parts affected by a hit; IsPartThrownIntoFly is true only when the list is
 * non-empty and every part is thrown into fly.
 */
using System.Collections.Generic;
using System.Linq;

namespace Match3.Game.Mechanics
{
	public class MechanicHitData
	{
		public readonly List<IMechanicPart> Parts;

		public bool IsPartThrownIntoFly
		{
			get
			{
				if (Parts.Count > 0)
					return Parts.All(projectile => projectile.IsThrownIntoFly);

				return false;
			}
		}

		public MechanicHitData()
		{
			Parts = new List<IMechanicPart>();
		}
	}
}
