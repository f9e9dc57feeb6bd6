/*
 * Looks up named speed multipliers in the global config and applies them to animated nodes. Name
 * parts are joined into one key, so "Bomb" and 2 give "Bomb2". ApplyToVisual scales the node's own
 * AnimationSpeed, or, when an AnimationSpeedComponent is present, either its multiplier or the
 * keyframes of every animation's multiplier animator.
 */
using Cyvinix.Core1.Common.Components;
using Lime;
using System;
using System.Collections.Generic;
using System.Text;

namespace Match3.Game
{
	public static class BoardSpeedFactors
	{
		private static Dictionary<string, float> SpeedFactors => Match3GlobalEnvironment.Instance.Config.BoardSpeedFactors;

		public static bool TryGet(out float factor, params object[] factorNameParts)
			=> TryGet((IEnumerable<object>)factorNameParts, out factor);

		public static bool TryGet(out float factor, params string[] factorNameParts)
			=> TryGet(string.Concat(factorNameParts), out factor);

		public static bool TryGet<T>(IEnumerable<T> factorNameParts, out float factor)
		{
			StringBuilder sb = new StringBuilder();
			foreach (T item in factorNameParts) {
				sb.Append(item);
			}
			return TryGet(sb.ToString(), out factor);
		}

		public static bool TryGet(string factorName, out float factor)
		{
			// A lookup succeeds only for a positive factor that differs from 1, so 1 or -2 yield
			// false. factor may still hold the stored value after a false return.
			return SpeedFactors.TryGetValue(factorName, out factor) && factor > 0 && Math.Abs(factor - 1f) > float.Epsilon;
		}

		public static void ApplyToVisual(Node visual, float factor, bool forAllAnimations = false)
		{
			if (visual is null) {
				return;
			}
			if (!visual.Components.TryGet<AnimationSpeedComponent>(out var component)) {
				visual.AnimationSpeed *= factor;
				return;
			}
			if (!forAllAnimations) {
				component.AnimationSpeedMultiplier *= factor;
				return;
			}
			// The keys are rewritten in place, so repeated calls compound the factor.
			foreach (var animation in visual.Animations) {
				if (!visual.Animators.TryFind(nameof(AnimationSpeedComponent.AnimationSpeedMultiplier), out var animator, animation.Id)) {
					continue;
				}
				foreach (var key in animator.Keys) {
					key.Value = (float)key.Value * factor;
				}
			}
		}
	}
}
