/*
 * Holds the editor-set configuration of a mechanic part: the hit that activates it, its goal type,
 * spawn kind, spawn area offset, start delay and flight options. DefaultSpawnOffset is kept as a
 * Size and saved through an IntVector2 property, and negative sizes are reset to zero just before
 * saving. GetSpawnKind returns a copy of the configured kind. External queries find the goal type,
 * spawn kind and die flag locked.
 */
using System;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Lime;
using Match3.Game.Common.Extra.EntriesDescription;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3Mechanics/")]
	[TangerineTooltip(
		"Необходим для настройки параметров контейнера летающих частей механики.\n\n" +
		"Need for configuration of mechanic's flying part containers")]
	public partial class MechanicPartTypeComponent : CitronComponent<MechanicPartTypeComponent>, IPropertyLocker
	{
		/// <summary>
		/// Group names that sort the properties into sections in the editor.
		/// </summary>
		private const string CommonGroupId = "Common settings";
		private const string SpawningGroupId = "Spawning settings";
		private const string FlyingGroupId = "Flying settings";

		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Порядковый номера урона, получив который механика активирует часть.\n\n" +
		                  "The sequence number of the damage received by the mechanic activates the part.")]
		public int HitNumber { get; [Obsolete("Yuzu Only")] set; }

		/// <summary>
		/// Saved under the name DefaultSpawnOffset and converted to and from the Size backing
		/// property by cast.
		/// </summary>
		[YuzuMember("DefaultSpawnOffset")]
		[TangerineDisplayName("DefaultSpawnOffset")]
		[TangerineGroup(SpawningGroupId)]
		[TangerineTooltip(
			"Отступ вокруг механики определяющий зону спавна в случае отсутствия SpawnArea. Только для спавнящих механик.\n\n" +
			"The indentation around the mechanic defining the spawn area in the absence of a SpawnArea. For spawning mechanics only.")]
		public IntVector2 DefaultSpawnOffsetIntVector
		{
			get => (IntVector2)DefaultSpawnOffset;
			[Obsolete("Yuzu Only")]
			set => DefaultSpawnOffset = (Size)value;
		}
		
		[YuzuMember]
		[TangerineGroup(SpawningGroupId)]
		[TangerineTooltip(
			"Позволяет включить позицию механики в список ячеек доступных для порождения. Во включенном состоянии и DefaultSpawnOffset равным (0, 0) позиция механики является единственной клеткой для порождения, при DefaultSpawnOffset больше (0, 0) включает занимаемые механикой клетки в зону порождения с учетом смещения.\n\n" +
			"Allows you to include the mechanics position in the list of cells available for spawning. When enabled and DefaultSpawnOffset is equal to (0, 0), the mechanic's position is the only cell for spawning, when DefaultSpawnOffset is greater than 1, it includes the cells occupied by mechanics in the spawning area, taking into account the offset.")]
		public bool SpawnUnderSelfEnabled { get; [Obsolete("Yuzu Only")] set; }
		
		/// <summary>
		/// A static property that is locked to external queries by IsPropertyLocked.
		/// </summary>
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Тип цели для полета.\n\n" +
		                  "Type of goal for flying.")]
		public SerializableGoalType GoalType { get; [Obsolete("Yuzu Only")] set; }
		
		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineGroup(SpawningGroupId)]
		[TangerineTooltip("Тип порождаемого элемента.\n\n" +
		                  "Type of the spawning element.")]
		public SpawnKind SpawnKind {get; [Obsolete("Yuzu only")] set;}

		
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Задержка, после которой часть полетит по назначению.\n\n" +
		                  "The delay after which the part will fly to its destination")]
		public float StartDelay { get; [Obsolete("Yuzu Only")] set; }
		
		[YuzuMember]
		[TangerineGroup(FlyingGroupId)]
		[TangerineStaticProperty]
		[TangerineTooltip("Использовать анимацию отмирания элемента вместо полета в цель. Полезно использовать в случаях когда необходимо защита очко в цель, без полета.\n\n" +
		                  "Use the animation of the element dying off instead of flying into the target.It is useful to use in cases when it is necessary to protect a point on target, without flying.")]
		public bool DieAnimationAlwaysUsed { get; [Obsolete("Yuzu Only")] set; }
		
		
		[YuzuMember]
		[TangerineGroup(FlyingGroupId)]
		[TangerineStaticProperty]
		[TangerineTooltip("Летит в цель, даже если цель уже выполнена.\n\n" +
		                  "Fly to the goal even if the goal is already completed")]
		public bool FlyToCompletedGoalEnabled { get; [Obsolete("Yuzu Only")] set; }
		
		/// <summary>
		/// Backing value for the IntVector2 property; it can be set only here and through that
		/// property.
		/// </summary>
		public Size DefaultSpawnOffset { get; private set; }

		public Widget BuildVisual()
		{
			// Null when the component has no owner.
			return Owner?.AsWidget;
		}
		
		public SpawnKind GetSpawnKind()
		{
			// Returns a clone, so callers can change it without touching the configured kind; a
			// null kind stays null.
			return SpawnKind == null ? null : Cloner.Clone(SpawnKind);
		}
		
		[Obsolete("Yuzu only")]
		[YuzuBeforeSerialization]
		public void OnBeforeSerialization()
		{
			// Either negative dimension resets the whole offset: width -1 with height 2 becomes 0
			// and 0.
			if (DefaultSpawnOffset.Width < 0 || DefaultSpawnOffset.Height < 0)
			{
				Log.Instance.Warning("Part has wrong DefaultSpawnOffset.It will be replaced by default value.");
				DefaultSpawnOffset = Size.Zero;
			}
		}
		
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external queries lock properties, and only these three.
			if (isExternal)
				switch (propertyName)
				{
					case nameof(GoalType):
					case nameof(SpawnKind):
					case nameof(DieAnimationAlwaysUsed):
						return true;
				}
			return false;
		}
	}
}
