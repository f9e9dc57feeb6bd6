/*
 * Tag used in cell reservation races, comparable to other tags and carrying a weight.
 */
using System;

namespace Match3.Game.Common
{
	public interface ICellRaceLockTag : IComparable<ICellRaceLockTag>
	{
		int Weight { get; }
	}
}
