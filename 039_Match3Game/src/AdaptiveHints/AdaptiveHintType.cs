/*
 * Holds one adaptive-hint definition that Yuzu fills in: an id, a priority, an action-type string,
 * two condition sets and an extra string. The setters are marked obsolete, so other code only
 * reads these values. Action and Target turn the stored strings into enums each time they are
 * read. The static helpers map bonus item kinds to hint-target flags, either for a single bonus or
 * for a pair of bonuses combined.
 */
using System;
using Lime;
using Yuzu;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core2.Common;

namespace Match3.Game.AdaptiveHints
{
	public class AdaptiveHintType
	{
		private string id;
		private int priority;
		private string actionType;
		private AvailabilityConditions availabilityConditions;
		private AvailabilityConditions appearanceConditions;
		private string extra;

		[YuzuMember]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")]
			set => id = value;
		}

		[YuzuMember]
		public int Priority
		{
			get => priority;
			[Obsolete("Yuzu Only")]
			set => priority = value;
		}

		[YuzuMember]
		public string ActionType
		{
			get => actionType;
			[Obsolete("Yuzu Only")]
			set => actionType = value;
		}

		[YuzuMember]
		public AvailabilityConditions AvailabilityConditions
		{
			get => availabilityConditions;
			[Obsolete("Yuzu Only")]
			set => availabilityConditions = value;
		}

		[YuzuMember]
		public AvailabilityConditions AppearanceConditions
		{
			get => appearanceConditions;
			[Obsolete("Yuzu Only")]
			set => appearanceConditions = value;
		}

		[YuzuMember]
		public string Extra
		{
			get => extra;
			[Obsolete("Yuzu Only")]
			set => extra = value;
		}

		/// <summary>
		/// This parses ActionType again on every read, so ActionType must hold the name of an
		/// AdaptiveHintAction value.
		/// </summary>
		public AdaptiveHintAction Action => ActionType.ParseEnum<AdaptiveHintAction>(false);

		/// <summary>
		/// The hint's Id doubles as its target, so Id must hold the name of an AdaptiveHintTargets
		/// value.
		/// </summary>
		public AdaptiveHintTargets Target => Id.ParseEnum<AdaptiveHintTargets>(false);

		/// <summary>
		/// Both bonuses must map to a hint target. Equal targets add the Double flag, e.g. two
		/// line bombs give LineBonus | Double; different ones combine their flags.
		/// </summary>
		public static bool TryGetComboTarget(ItemKind bonus1, ItemKind bonus2, out AdaptiveHintTargets target)
		{
			AdaptiveHintTargets target1, target2;
			// The && stops after the first call if it fails, so bonus2 is only mapped when bonus1
			// maps.
			if (TryGetBonusTarget(bonus1, out target1) && TryGetBonusTarget(bonus2, out target2))
			{
				target = (target1 == target2) ?
					target1 | AdaptiveHintTargets.Double :
					(target1 | target2);
				return true;
			}

			// If either bonus fails to map, the result is None, even when the other bonus did map.
			target = AdaptiveHintTargets.None;
			return false;
		}

		public static bool TryGetBonusTarget(ItemKind bonus, out AdaptiveHintTargets target)
		{
			// Both bomb orientations fall into LineBonus, so a horizontal bomb paired with a
			// vertical one counts as equal targets and gets the Double flag.
			switch (bonus)
			{
				case ItemKind.ItemFlashBombKind:
					target = AdaptiveHintTargets.DiscoBallBonus;
					break;

				case ItemKind.HorizontalBomb:
				case ItemKind.VerticalBomb:
					target = AdaptiveHintTargets.LineBonus;
					break;

				case ItemKind.AreaBomb:
					target = AdaptiveHintTargets.BombBonus;
					break;

				case ItemKind.Kite:
					target = AdaptiveHintTargets.KiteBonus;
					break;

				default:
					target = AdaptiveHintTargets.None;
					break;
			}
			// Success is read back from the target itself, so every kind that falls to the default
			// case returns false.
			return target != AdaptiveHintTargets.None;
		}
	}
}
