/*
 * Builds a list of every value of enum type T, in GetValues order.
 */
using System.Collections.Generic;

namespace Match3.Game;

public static class Make
{
	public static List<T> ListOfEnum<T>() 
	{
		return new List<T>((T[])System.Enum.GetValues(typeof(T)));
	}
}
