/*
 * Attribute that tags a method with the TutorialType it handles; the value is set through the
 * constructor.
 */
using System;

namespace Match3.Game.Tutorial
{
	[AttributeUsage(AttributeTargets.Method)]
	public class TutorialHandler : Attribute
	{
		public TutorialType TutorialType { get; protected set; }

		public TutorialHandler(TutorialType tutorialType)
		{
			TutorialType = tutorialType;
		}
	}
}
