/*
 * Builds ISkinner objects that skin a node by running the animation "Type" at a marker chosen from
 * a GoalType. The default version fixes the marker as the goal type's name. The builder version
 * asks a supplied function each time.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;

namespace Match3.Game
{
	public static class Skinner
	{
		public static ISkinner CreateDefault(GoalType goalType)
		{
			return new RunFixedMarkerSkinner(goalType);
		}

		public static ISkinner CreateBuilder(GoalType goalType, Func<GoalType, string> markerIdGetter)
		{
			return new RunBuilderMarkerSkinner(goalType, markerIdGetter);
		}

		private abstract class RunMarkerSkinner: ISkinner
		{
			private const string AnimationId = "Type";

			protected abstract string MarkerId { get; }

			/// <summary>
			/// Passes MarkerId and the animation id "Type" to TryRunAnimation.
			/// </summary>
			public void ApplySkinTo(Node skinnedNode, IContextSeeker contextSeeker)
			{
				skinnedNode.TryRunAnimation(MarkerId, AnimationId);
			}
		}

		private class RunFixedMarkerSkinner: RunMarkerSkinner
		{
			protected override string MarkerId { get; }

			public RunFixedMarkerSkinner(GoalType goalType)
			{
				MarkerId = goalType.ToString();
			}
		}

		private class RunBuilderMarkerSkinner: RunMarkerSkinner
		{
			readonly Func<GoalType, string> markerIdGetter;
			readonly GoalType goalType;
			
			/// <summary>
			/// A null getter, or a getter that returns null, gives an empty marker id.
			/// </summary>
			protected override string MarkerId => markerIdGetter?.Invoke(goalType) ?? string.Empty;
			
			public RunBuilderMarkerSkinner(GoalType goalType, Func<GoalType, string> getMarkerId)
			{
				this.goalType = goalType;
				markerIdGetter = getMarkerId;
			}
		}
	}
}
