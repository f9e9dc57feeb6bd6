using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Match3.Game.Common.Extra;
using System;
using System.Collections.Generic;
using System.Linq;
using Yuzu;

namespace Match3.Game.Common.Components.Mechanics
{
	/// <summary>
	/// Необходим для настройки параметров механики.
	/// Need for configuration of mechanics
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Match3Mechanics/")]
	[TangerineTooltip("Необходим для настройки параметров механики.\n\nNeed for configuration of mechanics")]
	public class MechanicTypeComponent : CitronComponent<MechanicTypeComponent>, IPropertyLocker, IMechanicType
	{
		private const string CommonGroupId = "Common";
		private const string DamageGroupId = "Damage";

		private readonly LimeReferenceHelper<MechanicPartTypeComponent> partReferenceHelper;

		private string skinId;

		private string iconPath;

		private ICellExtraData defaultExtra;

		private IHitStrategy hitStrategy;

		private bool limitsDamageCapacityBySize;

		private int interactionLayer;

		private bool isFixed;

		private bool isWrapper;

		private bool isSolid;

		private Vector2 positionOffset;

		private Vector2 additionalScale;

		private int hitCount;

		private float removeDelay;

		private List<ValuenessEntry> valueness;

		private List<ValuenessEntry> goalValueness;

		private bool isEachCellDamage;

		private bool freezeContentAnimation;

		private bool freezeContentMovement;

		private SerializableGoalType ownGoalType;

		private bool isSpawnable;

		public Size Size { get; private set; }

		/// <summary>
		/// Defaults give a single-cell, fixed, solid piece that takes one hit at unit scale, so a
		/// freshly added component is already valid for the checks in OnBeforeSerialization.
		/// </summary>
		public MechanicTypeComponent()
		{
			HitStrategy = new SingleHitStrategy();
			IsFixed = true;
			IsSolid = true;
			AdditionalScale = Vector2.One;
			HitCount = 1;
			Size = new Size(1, 1);
			partReferenceHelper = new(this, "");
		}

		/// <summary>
		/// Hands back a clone of DefaultExtra, so callers can mutate the result without altering
		/// the shared type data. Returns false with default when DefaultExtra is null or of another
		/// type.
		/// </summary>
		bool IMechanicType.TryGetDefaultExtra<T>(out T extra)
		{
			if (DefaultExtra is T)
			{
				extra = (T)Cloner.Clone<ICellExtraData>(DefaultExtra);
				return true;
			}

			extra = default;
			return false;
		}

		/// <summary>
		/// Counts only the referenced parts that have a GoalType. A piece with three parts, one of
		/// which has a goal, gives 1.
		/// </summary>
		int IMechanicType.GetDefaultTargetCount()
		{
			return partReferenceHelper.EnumerateReferencedInstances().Count(partComponent => partComponent.GoalType != null);
		}
	
		ITexture IMechanicType.BuildIcon()
		{
			return new SerializableTexture(IconPath);
		}
		
		string IMechanicType.GetSkinId()
		{
			return SkinId;
		}

		/// <summary>
		/// The whole owner node is cloned and the parts are read from the clone's own component.
		/// That way the returned parts belong to the returned visual and not to the type asset.
		/// Without a Node owner this fails with no visual and an empty part list.
		/// </summary>
		bool IMechanicType.TryGetVisualAndParts(out Widget visual, out IEnumerable<MechanicPartTypeComponent> partTypes)
		{
			if (Owner is not Node owner)
			{
				visual = null;
				partTypes = Enumerable.Empty<MechanicPartTypeComponent>();
				return false;
			}

			// This cast assumes the owner is a Widget; a Node of any other kind would throw here.
			visual = (Widget)Cloner.Clone(owner);
			var visualMechanic = visual.Components.Get<MechanicTypeComponent>();
			partTypes = visualMechanic.partReferenceHelper.EnumerateReferencedInstances();
			return true;
		}

		/// <summary>
		/// Идентификатор шкурки механики (заполняется когда механика имеет шкурку, в остальных случаях оставляем пустым.
		/// Mechanic skin Id (fill when mechanic has skin, keep empty in other cases).
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Идентификатор шкурки механики (заполняется когда механика имеет шкурку, в остальных случаях оставляем пустым.\n\nMechanic skin Id (fill when mechanic has skin, keep empty in other cases).")]
		public string SkinId
		{
			get => skinId;
			[Obsolete("Yuzu Only")]
			set => skinId = value;
		}

		/// <summary>
		/// Путь до иконки механики.
		/// Mechanic icon path
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineFileProperty("png")]
		[TangerineTooltip("Путь до иконки механики.\n\nMechanic icon path")]
		public string IconPath
		{
			get => iconPath;
			[Obsolete("Yuzu Only")]
			set => iconPath = value;
		}

		/// <summary>
		/// Стандартный набор настроек для механики, 
		/// содержит уникальные настройки используемые как игрой так и редактором для построения экземпляра механики.
		/// The standard set of settings for mechanics contains unique settings used by both the game and the editor
		/// to build an instance of mechanics.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Стандартный набор настроек для механики, содержит уникальные настройки используемые как игрой так и редактором для построения экземпляра механики.\n\nThe standard set of settings for mechanics contains unique settings used by both the game and the editor to build an instance of mechanics.")]
		public ICellExtraData DefaultExtra
		{
			get => defaultExtra;
			[Obsolete("Yuzu Only")]
			set => defaultExtra = value;
		}

		/// <summary>
		/// Поведение, оказывающие влияния на получение урона.
		/// A behaviour influences to damage receiving
		/// </summary>
		[YuzuMember]
		[TangerineGroup(DamageGroupId)]
		[TangerineTooltip("Поведение, оказывающие влияния на получение урона.\n\nA behaviour influences to damage receiving")]
		public IHitStrategy HitStrategy
		{
			get => hitStrategy;
			[Obsolete("Yuzu Only")]
			set => hitStrategy = value;
		}

		/// <summary>
		/// Ограничивает вместимость урона по размеру механики.
		/// Limits damage capacity by mechanic level.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(DamageGroupId)]
		[TangerineTooltip("Ограничивает вместимость урона по размеру механики.\n\nLimits damage capacity by mechanic level.")]
		public bool LimitsDamageCapacityBySize
		{
			get => limitsDamageCapacityBySize;
			[Obsolete("Yuzu Only")]
			set => limitsDamageCapacityBySize = value;
		}

		/// <summary>
		/// Уровень взаимодействия (см. понятие <Слой> в БЗ).
		/// The interaction layer (look at description in Knowledge Base).
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Уровень взаимодействия (см. понятие <Слой> в БЗ).\n\nThe interaction layer (look at description in Knowledge Base).")]
		public int InteractionLayer
		{
			get => interactionLayer;
			[Obsolete("Yuzu Only")]
			set => interactionLayer = value;
		}

		/// <summary>
		/// Размер механики измеряемый в ячейках.
		/// Mechanic size measured in cells.
		/// </summary>
		[YuzuMember("Size")]
		[TangerineDisplayName("Size")]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Размер механики измеряемый в ячейках.\n\nMechanic size measured in cells.")]
		public IntVector2 SizeIntVector
		{
			// Size is not serialized itself; it round-trips through this IntVector2 under the name
			// "Size".
			get => (IntVector2)Size;
			[Obsolete("Yuzu Only")]
			set => Size = (Size)value;
		}

		/// <summary>
		/// Осыпаемость механики под действием силы гравитации.
		/// The falling of mechanics under the influence of gravity.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineIgnoreIf(nameof(TangerineCheckMechanicHasCustomSize))]
        [TangerineTooltip("Осыпаемость механики под действием силы гравитации.\n\nThe falling of mechanics under the influence of gravity.")]
        public bool IsFixed
		{
			get => isFixed;
			[Obsolete("Yuzu Only")]
			set => isFixed = value;
		}

		/// <summary>
		/// Возможность содержать в себе другие механики с более низким InteractionLayer.
		/// The ability to contain other mechanics with a lower InteractionLayer.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineIgnoreIf(nameof(TangerineCheckMechanicHasCustomSize))]
        [TangerineTooltip("Возможность содержать в себе другие механики с более низким InteractionLayer.\n\nThe ability to contain other mechanics with a lower InteractionLayer.")]
        public bool IsWrapper
		{
			get => isWrapper;
			[Obsolete("Yuzu Only")]
			set => isWrapper = value;
		}

		/// <summary>
		/// Блокирование осыпания в/из занимаемой ячейки.
		/// Blocking falling to/from occupied cell.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineIgnoreIf(nameof(TangerineCheckMechanicHasCustomSize))]
        [TangerineTooltip("Блокирование осыпания в/из занимаемой ячейки.\n\nBlocking falling to/from occupied cell.")]
        public bool IsSolid
		{
			get => isSolid;
			[Obsolete("Yuzu Only")]
			set => isSolid = value;
		}

		/// <summary>
		/// Дополнительное смешение визуального положения механики в пикселях.
		/// Offset of the visual position of the mechanics in pixels.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Дополнительное смешение визуального положения механики в пикселях.\n\nOffset of the visual position of the mechanics in pixels.")]
		public Vector2 PositionOffset
		{
			get => positionOffset;
			[Obsolete("Yuzu Only")]
			set => positionOffset = value;
		}

		/// <summary>
		/// Дополнительный коэффициент масштабирования.
		/// Additional scaling factor.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Дополнительный коэффициент масштабирования.\n\nAdditional scaling factor.")]
		public Vector2 AdditionalScale
		{
			get => additionalScale;
			[Obsolete("Yuzu Only")]
			set => additionalScale = value;
		}

		/// <summary>
		/// Количества получаемого урона (слойность) или переходных состояний.
		/// Amount of damage taken (layering) or transient states.
		/// </summary>
		[YuzuMember]
		[TangerineValidRange(1, 100)]
		[TangerineGroup(DamageGroupId)]
		[TangerineTooltip("Количества получаемого урона (слойность) или переходных состояний.\n\nAmount of damage taken (layering) or transient states.")]
		public int HitCount
		{
			get => hitCount;
			[Obsolete("Yuzu Only")]
			set => hitCount = value;
		}

		/// <summary>
		/// Задержка после нанесения последнего или летального урона и до освобождения клетки.
		/// The delay after the last or lethal damage is dealt and until cell is freed.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineValidRange(0f, 10f)]
		[TangerineTooltip("Задержка после нанесения последнего или летального урона и до освобождения клетки.\n\nThe delay after the last or lethal damage is dealt and until cell is freed.")]
		public float RemoveDelay
		{
			get => removeDelay;
			[Obsolete("Yuzu Only")]
			set => removeDelay = value;
		}

		/// <summary>
		/// Ценность уровней механики.
		/// Valueness of mechanic levels.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(DamageGroupId)]
		[TangerineTooltip("Ценность уровней механики.\n\nValueness of mechanic levels.")]
		public List<ValuenessEntry> Valueness
		{
			get => valueness;
			[Obsolete("Yuzu Only")]
			set => valueness = value;
		}

		/// <summary>
		/// Ценность голевых уровней механики.
		/// Valueness of mechanic goal levels.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(DamageGroupId)]
		[TangerineTooltip("Ценность голевых уровней механики.\n\nValueness of mechanic goal levels.")]
		public List<ValuenessEntry> GoalValueness
		{
			get => goalValueness;
			[Obsolete("Yuzu Only")]
			set => goalValueness = value;
		}

		/// <summary>
		/// Возможность получать урон независимо каждой клеткой механики.
		/// The ability to receive damage independently by each cell of the mechanics.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(DamageGroupId)]
		[TangerineIgnoreIf(nameof(TangerineCheckMechanicHasCommonSize))]
        [TangerineTooltip("Возможность получать урон независимо каждой клеткой механики.\n\nThe ability to receive damage independently by each cell of the mechanics.")]
        public bool IsEachCellDamage
		{
			get => isEachCellDamage;
			[Obsolete("Yuzu Only")]
			set => isEachCellDamage = value;
		}

		/// <summary>
		/// Блокирование анимаций вложенных механик.
		/// Blocking animations of nested mechanics.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Блокирование анимаций вложенных механик.\n\nBlocking animations of nested mechanics.")]
		public bool FreezeContentAnimation
		{
			get => freezeContentAnimation;
			[Obsolete("Yuzu Only")]
			set => freezeContentAnimation = value;
		}

		/// <summary>
		/// Блокирование анимаций потряхивания или отскоков.
		/// Blocking shaking or bouncing animations.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Блокирование анимаций потряхивания или отскоков.\n\nBlocking shaking or bouncing animations.")]
		public bool FreezeContentMovement
		{
			get => freezeContentMovement;
			[Obsolete("Yuzu Only")]
			set => freezeContentMovement = value;
		}

		/// <summary>
		/// Собственный тип цели.
		/// Own goal type.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Собственный тип цели.\n\nOwn goal type.")]
		public SerializableGoalType OwnGoalType
		{
			get => ownGoalType;
			[Obsolete("Yuzu Only")]
			set => ownGoalType = value;
		}

		/// <summary>
		/// Может ли механика быть порождаемой.
		/// Can mechanic be as a spawnable.
		/// </summary>
		[YuzuMember]
		[TangerineGroup(CommonGroupId)]
		[TangerineTooltip("Может ли механика быть порождаемой.\n\nCan mechanic be as a spawnable.")]
		public bool IsSpawnable
		{
			get => isSpawnable;
			[Obsolete("Yuzu Only")]
			set => isSpawnable = value;
		}

		/// <summary>
		/// Runs before every save, so out-of-range values are reset to defaults and logged instead
		/// of being written. A HitCount of 0 becomes 1, a size of 0x2 becomes 1x1, and a scale of
		/// (0.05, 1) becomes (1, 1).
		/// </summary>
		[Obsolete("Yuzu only")]
		[YuzuBeforeSerialization]
		public void OnBeforeSerialization()
		{
			if (HitCount < 1)
			{
				Log.Instance.Warning($"Mechanic has wrong HitCount. It will be replaced by default value.");
				HitCount = 1;
			}
			if (Size.Width < 1 || Size.Height < 1)
			{
				Log.Instance.Warning($"Mechanic has wrong Size. It will be replaced by default value.");
				Size = new Size(1, 1);
			}
			if (AdditionalScale.X < 0.1f || AdditionalScale.Y < 0.1f)
			{
				Log.Instance.Warning($"Mechanic has wrong AdditionalScale. It will be replaced by default value.");
				AdditionalScale = Vector2.One;
			}
		}

		/// <summary>
		/// Used by the editor to hide the per-cell damage option on 1x1 pieces. The inverse hides
		/// IsFixed, IsWrapper and IsSolid on larger pieces.
		/// </summary>
		private bool TangerineCheckMechanicHasCommonSize()
		{
			return Size.Width == 1 && Size.Height == 1;
		}

		private bool TangerineCheckMechanicHasCustomSize()
		{
			return !TangerineCheckMechanicHasCommonSize();
		}


		/// <summary>
		/// Every property is locked when edited externally and editable otherwise, whatever the
		/// property name.
		/// </summary>
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			return isExternal;
		}
	}
}
