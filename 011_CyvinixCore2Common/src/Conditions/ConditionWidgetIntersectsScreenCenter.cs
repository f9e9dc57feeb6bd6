/*
 * Polls whether the first widget indexed under ItemId covers the center of its root widget.
 * ScheduledConditionSubscription on Game.Root runs the check, which never reports a remaining
 * time.
 */
using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.GameSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Conditions
{
	[TangerineMenuPath("Common/")]
	[TangerineTooltip(
		"Нужен для проверки пересечения виджетом центра экрана.\n" +
		"\n" +
		"It is needed to check if the widget crosses the center of the screen.")]
	public class ConditionWidgetIntersectsScreenCenter : AvailabilityConditionBase
	{
		private string itemId;
        
		public ConditionWidgetIntersectsScreenCenter()
		{
		}

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			new ScheduledConditionSubscription(
				out subscription,
				Game.Root,
				onChanged,
				(out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					var widget = NodeIndexationRegistry.GetNodesById<Widget>(ItemId).FirstOrDefault();

					time = null;

					if (widget == null)
					{
						// A missing widget counts as not intersecting.
						return false;
					}

					var viewPort = widget.GetRoot().AsWidget;
					var matrix = widget.LocalToWorldTransform;
					
					if (viewPort == null)
					{
						return false;
					}

					// Spans the world-space images of the widget's origin and of its Size corner.
					// The center tested is half the root widget's size.
					var bounds = new Rectangle(matrix * Vector2.Zero, matrix * widget.Size);

					return bounds.Contains(viewPort.Size / 2f);
				}).Start();
		}
        
		[YuzuMember]
		public string ItemId
		{
			get => itemId;

			[Obsolete("Yuzu Only")]
			set => itemId = value;
		}
	}
}
