/*
 * Describes one spawnable element as a string id plus a level description, with both read by Yuzu.
 * The Id may be the name of an ItemKind value or one of several mechanic names. GetGoalType,
 * TryGetItem and TryCreateExtra each read the Id in their own way. Equality and hashing use only
 * the Id.
 */
using System;
using Cyvinix.Core1.Common.Extensions;
using Lime;
using Yuzu;
using Match3.Game.Common.Components.Mechanics;

namespace Match3.Game.Common.Extra.EntriesDescription
{
	[TangerineTooltip("Данные о порождаемом элементе.\n\nA spawn kind data.")]
	public class SpawnKind : IEquatable<SpawnKind>
	{
		private string id;
		private ILevelDescription level;

		/// <summary>
		/// Yuzu requires this value and reads it under the name "Kind". The Tangerine editor offers
		/// the ids from TangerineListSpawnableMechanicIds as choices.
		/// </summary>
		[YuzuRequired("Kind")]
		[TangerineDropDownListPropertyEditor(nameof(TangerineListSpawnableMechanicIds))]
		[TangerineTooltip("Идентификатор элемента.\n\nId of the kind.")]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu only")]
			set => id = value;
		}

		[YuzuMember]
		[TangerineTooltip("Уровень порождаемого элемента.\n\nLevel of the spawned kind")]
		public ILevelDescription Level
		{
			get => level;
			[Obsolete("Yuzu only")]
			set => level = value;
		}

		/// <summary>
		/// With no arguments, the spawn is ItemMarble4 at a fixed level of 1.
		/// </summary>
		public SpawnKind() : this(ItemKind.ItemMarble4, new SpecificLevel(1)) { }

		public SpawnKind(ItemKind itemKind, ILevelDescription levelDescription)
			: this(itemKind.ToString(), levelDescription) { }

		public SpawnKind(string mechanicId, ILevelDescription levelDescription)
		{
			Id = mechanicId;
			Level = levelDescription;
		}

		public GoalType? GetGoalType()
		{
			ItemKind itemKind;
			// An Id that parses as an ItemKind is settled in this branch and never reaches the
			// string switch below. Trash is checked first, then marble, then bonus.
			if (Id.TryParseEnum(out itemKind))
			{
				if (itemKind.IsTrash())
					return GoalType.Trash;
				if (itemKind.IsMarble())
					return BoardGoal.GetGoalType(itemKind);
				var bonusGoalType = BoardGoal.GetBonusGoalType(itemKind);
				// The NonGoal sentinel, value -1, becomes null, so callers get null for "no goal"
				// here just as they do for an unknown mechanic id.
				return bonusGoalType != GoalTypeHelper.NonGoal ? bonusGoalType : (GoalType?)null;
			}
			// "StrongChain" has no case here, so it yields no goal, although TryCreateExtra does
			// build an extra for it.
			switch (Id)
			{
				case "Trash":
					return GoalType.Trash;
				case "HardTrash":
					return GoalType.HardTrash;
				case "MovingHardTrash":
					return GoalType.MovingHardTrash;
				case "GravityCap":
					return GoalType.GravityCap;
				case "Plague":
					return GoalType.Plague;
				case "TrashInnateLevelOne":
					return GoalType.TrashInnateLevelOne;
				case "TrashInnateLevelTwo":
					return GoalType.TrashInnateLevelTwo;
			}
			return null;
		}

		public bool TryGetItem(out ItemKind item)
		{
			if (Id.TryParseEnum(out item)) return true;
			// On failure the out value is set to None explicitly rather than left to whatever the
			// parse wrote.
			item = ItemKind.None;
			return false;
		}

		public bool TryCreateExtra(out ICellExtraData extraData)
		{
			// Each extra takes its level from GetLevel, so with a RandomLevel every extra built
			// from this instance shares one cached roll.
			switch (Id)
			{
				case "Trash":
					extraData = new TrashExtra(GetLevel());
					break;
				case "HardTrash":
					extraData = new HardTrashExtra(GetLevel());
					break;
				case "MovingHardTrash":
					extraData = new MovingHardTrashExtra(GetLevel());
					break;
				case "GravityCap":
					extraData = new GravityCapExtra(GetLevel());
					break;
				case "Plague":
					extraData = new PlagueExtra(GetLevel());
					break;
				case "StrongChain":
					extraData = new ChainExtra(GetLevel(), false);
					break;
				case "TrashInnateLevelOne":
					extraData = new TrashInnateLevelOneExtra(GetLevel());
					break;
				case "TrashInnateLevelTwo":
					extraData = new TrashInnateLevelTwoExtra(GetLevel());
					break;
				default:
					extraData = null;
					break;
			}

			// An unknown id, or one that names an ItemKind, leaves the output null and returns
			// false.
			return extraData != null;
		}

		public bool Equals(SpawnKind other)
		{
			// Level is ignored here, so two spawns with the same Id and different levels count as
			// equal, for example as dictionary keys.
			return Equals(Id, other?.Id);
		}

		public override bool Equals(object other)
		{
			return Equals(other as SpawnKind);
		}

		public override int GetHashCode()
		{
			// The hash uses only the Id, which keeps it consistent with Equals.
			return Id.GetHashCode();
		}

		public int GetLevel()
		{
			// A null Level falls back to level 1.
			return Level?.GetLevel() ?? 1;
		}

		[Obsolete("Yuzu only")]
		public System.Collections.Generic.IEnumerable<(string, object)> TangerineListSpawnableMechanicIds() =>
				MechanicTypesManager.Instance.TangerineGetSpawnableMechanicIds();
	}
}
