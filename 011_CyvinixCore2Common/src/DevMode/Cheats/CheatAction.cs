/*
 * Describes a developer-mode cheat: the sections it is listed under, its name, and the Action it
 * runs.
 */
using System;

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
	public class CheatAction
	{
		public readonly string[] Sections;
		public readonly string Name;
		public readonly Action Action;

		public CheatAction(string[] sections, string name, Action action)
		{
			Sections = sections;
			Name = name;
			Action = action;
		}

		/// <summary>
		/// Wraps the single section in a one-element array.
		/// </summary>
		public CheatAction(string section, string name, Action action) : this(new[] { section }, name, action)
		{
		}
	}
}
