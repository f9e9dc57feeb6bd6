/*
 * Describes a mode of an entity as a list of marker and animation pairs. ApplyTo starts each pair
 * on a node in list order. Merging appends clones of another description's pairs unless their
 * animation id is already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;
using JetBrains.Annotations;
using Lime;

namespace Cyvinix.Core1.Common.Utils
{
	public class EntityModeDescription : IMergeableEntity
	{
		[TangerineToStringUsingMethod("GetIdForTangerine")]
		public class AnimationMarkerPair
		{
			[global::Yuzu.YuzuMember]
			public string AnimationId { get; [Obsolete("Yuzu Only")] set; }
			[global::Yuzu.YuzuMember]
			public string MarkerId { get; [Obsolete("Yuzu Only")] set; }

			[Obsolete("Tangerine Only")]
			public static string GetIdForTangerine(AnimationMarkerPair source)
			{
				// Builds the label as marker@animation; marker "Idle" with animation "Body" gives
				// "Idle@Body".
				return $"{source.MarkerId}@{source.AnimationId}";
			}
		}

		[global::Yuzu.YuzuMember]
		public List<AnimationMarkerPair> Pairs { get; [Obsolete("Yuzu Only")] set; } = new List<AnimationMarkerPair>();
		
		
		public void ApplyTo([NotNull] Node node)
		{
			foreach (var animationMarkerPair in Pairs)
			{
				node.TryRunAnimation(
					animationMarkerPair.MarkerId,
					animationMarkerPair.AnimationId,
					AnimationExtensions.StartMode.IgnoreSameMarker,
					0f,
					AnimationExtensions.TriggersInvocationMode.InvokeAlways,
					AnimationExtensions.SearchType.Direct,
					0d
				);
			}
		}
		

		void IMergeableEntity.MergeWith(IMergeableEntity entity)
		{
			if (entity is not EntityModeDescription other)
			{
				return;
			}

			foreach (var pair in other.Pairs)
			{
				// Повторы пар анимаций не допускаются
				if (Pairs.Any(markerPair => markerPair.AnimationId == pair.AnimationId))
				{
					continue;
				}

				Pairs.Add(Cloner.Clone(pair));
			}
		}
	}
}
