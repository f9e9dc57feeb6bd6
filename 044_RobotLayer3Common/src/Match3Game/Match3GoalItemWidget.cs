/*
 * Widget that shows one goal on the goals board. It is loaded from a scene asset and receives its
 * goal either as a list entity or through the setters. FillState applies the goal's skin and
 * writes the shown number into every referenced number acceptor. It then runs one of four marker
 * animations, chosen from the progress state and whether the goal is a resource. The serialized
 * properties let the editor bind the number references and choose the marker for each animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.EntitiesLists;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core1.Common.Yuzu;
using Lime;
using Yuzu;
using static Cyvinix.Core1.Common.Extensions.AnimationExtensions;

namespace Robot.Layer3.Common.Match3Game
{
	public class Match3GoalItemWidget : CitronBaseFrame, IListEntityComponent
	{
		/// <summary>
		/// Each value is mapped to a marker id by selectGoalAnimationsHelper, and the marker
		/// properties below can edit that mapping.
		/// </summary>
		private enum GoalAnimation
		{
			ResourceNumber,
			Number,
			Cross,
			Check
		}

		private const string AssetPath = "Group_Match3/Assets_GUI/Scenes/GoalsBoardItem";

		private Match3GoalItem goalItem;
		private Match3GoalItemProgress goalItemProgress;
		private bool withNumbers;

		private readonly LimeReferenceHelper<INumberAcceptor> goalCountReferenceHelper;
		private readonly SelectAnimationsHelper<GoalAnimation> selectGoalAnimationsHelper;

		/// <summary>
		/// Stored progress is not cleared here, so FillState still reads the earlier progress
		/// together with the new item.
		/// </summary>
		public void SetGoalItem(Match3GoalItem goalItem)
		{
			if (this.goalItem == goalItem)
			{
				return;
			}

			this.goalItem = goalItem;
			FillState();
		}

		public void SetGoalItemProgress(Match3GoalItemProgress goalItemProgress, bool withNumbers)
		{
			// The early return compares only the progress reference. A repeated call with the same
			// progress object does not change withNumbers.
			if (this.goalItemProgress == goalItemProgress)
			{
				return;
			}

			this.goalItemProgress = goalItemProgress;
			this.withNumbers = withNumbers;
			// The item is taken from the progress so that the number and the animation describe
			// the same goal.
			goalItem = goalItemProgress.GoalItem;
			FillState();
		}

		private void FillState()
		{
			// Also reached through the reference helper callback, so it must tolerate being called
			// before any goal item is set.
			if (goalItem == null)
			{
				return;
			}

			goalItem.Skinner.ApplySkinTo(this, null);

			// With no progress, the target count is shown. Resource goals show the amount
			// collected, and other goals show what remains, clamped at zero. For example, with
			// Count 10 and 12 collected, a non-resource goal shows Math.Max(0, -2) = 0, and a
			// resource goal shows 12.
			var textNumber = goalItemProgress == null ? goalItem.Count : Math.Max(0, goalItem.GoalType.IsResource ? goalItemProgress.CollectedCount : goalItem.Count - goalItemProgress.CollectedCount);

			foreach (var referencedInstance in goalCountReferenceHelper.EnumerateReferencedInstances())
			{
				referencedInstance.Number = textNumber;
			}

			if (goalItemProgress != null)
			{
				if (goalItem.GoalType.IsResource)
				{
					// A resource goal shows Number or Cross only while it is incomplete and
					// nothing has been collected. With 3 collected it switches to ResourceNumber
					// even when it is still NotComplete.
					if (goalItemProgress.Type == Match3GoalItemProgress.TargetType.NotComplete && goalItemProgress.CollectedCount <= 0)
					{
						selectGoalAnimationsHelper.TryRunAnimation(withNumbers ? GoalAnimation.Number : GoalAnimation.Cross);
					}
					else
					{
						selectGoalAnimationsHelper.TryRunAnimation(GoalAnimation.ResourceNumber);
					}
				}
				else
				{
					switch (goalItemProgress.Type)
					{
						case Match3GoalItemProgress.TargetType.NotComplete:
						// Unknown Type values fall back to the same display as NotComplete.
						default:
							selectGoalAnimationsHelper.TryRunAnimation(withNumbers ? GoalAnimation.Number : GoalAnimation.Cross);
							break;
						case Match3GoalItemProgress.TargetType.Complete:
							selectGoalAnimationsHelper.TryRunAnimation(GoalAnimation.Check);
							break;
						case Match3GoalItemProgress.TargetType.Unnecessary:
							selectGoalAnimationsHelper.TryRunAnimation(GoalAnimation.ResourceNumber);
							break;
					}
				}
			}
			else
			{
				// Without progress, the plain target number is shown and withNumbers is not
				// consulted.
				selectGoalAnimationsHelper.TryRunAnimation(GoalAnimation.Number);
			}
		}

		public static Match3GoalItemWidget Create()
		{
			return Load<Match3GoalItemWidget>(AssetPath);
		}

		/// <summary>
		/// Only Match3GoalItem entities are applied. Other entities, and the animated, action and
		/// anotherEntity arguments, are ignored.
		/// </summary>
		void IListEntityComponent.ProvideEntity(IListEntity entity, bool animated, IListEntityComponent.EntityAction action, IListEntity anotherEntity)
		{
			if (entity is Match3GoalItem match3GoalItem)
			{
				SetGoalItem(match3GoalItem);
			}
		}

		/// <summary>
		/// The setter syncs the value into the existing readonly helper instead of replacing it, so
		/// FillState keeps using the same instance.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Ссылка на INumberAcceptor количества целей.\nLink to INumberAcceptor of goals count.")]
		public LimeReferenceHelper<INumberAcceptor> GoalCountReference
		{
			get => goalCountReferenceHelper;
			[Obsolete("Yuzu Only")]
			set => goalCountReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListCustomAnimationIds))]
		[TangerineStaticProperty]
		public string AnimationModeId
		{
			// Editor dropdown values come from TangerineListCustomAnimationIds.
			get => selectGoalAnimationsHelper.DisplayAnimationId;
			[Obsolete("Yuzu Only")]
			set => selectGoalAnimationsHelper.DisplayAnimationId = value;
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
		[TangerineStaticProperty]
		public string ResourceNumberMarkerId
		{
			// Each of the four marker properties reads or writes the marker id for one
			// GoalAnimation in the helper.
			get => selectGoalAnimationsHelper.GetMarkerId(GoalAnimation.ResourceNumber);
			[Obsolete("Yuzu Only")]
			set => selectGoalAnimationsHelper.SetMarkerId(GoalAnimation.ResourceNumber, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
		[TangerineStaticProperty]
		public string NumberMarkerId
		{
			get => selectGoalAnimationsHelper.GetMarkerId(GoalAnimation.Number);
			[Obsolete("Yuzu Only")]
			set => selectGoalAnimationsHelper.SetMarkerId(GoalAnimation.Number, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
		[TangerineStaticProperty]
		public string CrossNumberMarkerId
		{
			get => selectGoalAnimationsHelper.GetMarkerId(GoalAnimation.Cross);
			[Obsolete("Yuzu Only")]
			set => selectGoalAnimationsHelper.SetMarkerId(GoalAnimation.Cross, value);
		}

		[YuzuMember]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListCustomMarkerIds))]
		[TangerineStaticProperty]
		public string CheckNumberMarkerId
		{
			get => selectGoalAnimationsHelper.GetMarkerId(GoalAnimation.Check);
			[Obsolete("Yuzu Only")]
			set => selectGoalAnimationsHelper.SetMarkerId(GoalAnimation.Check, value);
		}

		public Match3GoalItemWidget()
		{
			goalCountReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this);

			selectGoalAnimationsHelper = new SelectAnimationsHelper<GoalAnimation>(this, "Legacy", (GoalAnimation.ResourceNumber, nameof(GoalAnimation.ResourceNumber)), (GoalAnimation.Number, nameof(GoalAnimation.Number)), (GoalAnimation.Cross, nameof(GoalAnimation.Cross)), (GoalAnimation.Check, nameof(GoalAnimation.Check)));

			CtorPartial();
		}

		private void CtorPartial()
		{
			// FillState is handed to the reference helper as a callback. It does nothing if it is
			// invoked before a goal item is set.
			goalCountReferenceHelper.Resetup(null, null, FillState);
		}

		/// <summary>
		/// Sources for the editor dropdowns named in the property attributes.
		/// </summary>
		public IEnumerable<(string, object)> TangerineListCustomAnimationIds()
		{
			return selectGoalAnimationsHelper.TangerineListAnimationIds();
		}

		public IEnumerable<(string, object)> TangerineListCustomMarkerIds()
		{
			return selectGoalAnimationsHelper.TangerineListMarkerIds();
		}
	}
}
