/*
 * Holds the state of one board item: its kind and modifiers, effect timers, bonus and blocker-bomb
 * data, and the widgets that show it. At construction it draws a random rotation and scale and
 * reads fixed scale and Y offset values from the global config, so that environment must exist
 * before any Item is created. It also owns FallAnimationAdjuster instances keyed by widget id.
 * AdjustFallAnimation creates them, TryBlendFallAnimation uses them and
 * ResetFallAnimationAdjusting disposes them.
 */
using System.Collections.Generic;
using Lime;
using Match3;
using Match3.Game.Extensions;

namespace Match3.Game
{
	public class Item
	{
		public float autoDestroyTimer { get; private set; }
		internal DamageReason autoDestroyReason { get; private set; }

		public Cell cell;

		public ItemKind kind;
		public ItemKind blockerBombBasisItemKind;
		public ItemKind defaultGeneratedKind;

		public int blockerBombProgress;
		public int blockerBombCollectedItems;
		public bool blockerBombBlast;

		public ModType modifier;

		public bool IsAreaBombScoreCounted { get; set; }

		public bool autoDestroyBonus;

		public bool unmatchableItem;
		public float clipping;
		internal Direction clipDirection = Direction.Up;
		internal Direction clippingPairDirection;
		public Vector2 clippingPairOffset = Vector2.Zero;

		public bool predefined;

		public bool timeBonus;

		public bool montpensier;
		public float montpensierFadeOutTimer;

		public int turnLimit;
		public int turnsLeft;

		public bool iceBomb;
		// Графика
		public Vector2 Position {
			get { return new Vector2(BasePosition.X, BasePosition.Y + AdvancedPositionOffsetY); }
			set { BasePosition = value; }
		}
		public Widget widget;
		public ItemKind dyingFlashBonusKind = ItemKind.None;
		public Widget bonusWidget;
		public bool spawningBonus;

		public bool spawnedByCustomSpawner;

		public float dontShowBonusWidgetTimeout;
		public float bobEffectTimer;
		public float bobEffectAngle;
		public float rotationSpeed;
		public float waveTimer;
		public float squatTime;
		public float marlbeFlyingToGoalDelay;
		public Widget marbleFlyingContainer;
		public float matchHighlightTimer;
		public float comboHighlightTimer;

		public IntVector2 comboHighlightDirection;
		public object bonusSpawnedByFlash;
		public bool dyingFlashBonus;

		/// <summary>
		/// These kind predicates forward to ItemKindExtensions.
		/// </summary>
		public bool IsMarble => kind.IsMarble();
		public bool IsResourceMarble => kind.IsResourceMarble();
		public bool IsNotResourceMarble => kind.IsNotResourceMarble();
		public bool IsBonus => kind.IsBonus();
		public bool IsLineBonus => kind.IsLineBonus();
		public bool IsBonusOrFlash => IsBonus || kind == ItemKind.ItemFlashBombKind;
		public bool IsRandomGroup => kind.IsRandomGroup();
		public int RandomGroupIdx => kind.GetRandomGroupIdx();

		public bool IsCollected { get; internal set; }

		/// <summary>
		/// Crate: Добавлена скорость марблов
		/// </summary>
		public Vector2 velocity;

		/// <summary>
		/// Keyed by widget Id, so each widget has at most one adjuster.
		/// </summary>
		private readonly Dictionary<string, FallAnimationAdjuster> fallAnimationAdjusters = new Dictionary<string, FallAnimationAdjuster>();

		/// <summary>
		/// Crate: Добавлена телепорты в которых побывал марбл
		/// </summary>
		public List<IntVector2> teleports;
		public bool bigAreaBomb;
		public float fallingSpeed;
		public bool justLanded;

		public float LifeTimer;
		public bool HaveKey;

		public float DontMatchTimer; //  таймер, запрещающий матчи

		public bool lockedSwappingBonus;
		public int fallAnimationSkipFrames;

		public float bombImplosionEffectTimer;
		public Vector2 bombImplosionEffectForce;
		public Widget DropCapsule;

		/// <summary>
		/// Fixed per item at construction; the rotation and scale are random within the config's
		/// minimum and maximum.
		/// </summary>
		public readonly float AdvancedRotation;
		public readonly float AdvancedScaleFactor;
		public readonly float AdvancedScaleFactorInsideBlocker;
		public readonly float AdvancedPositionOffsetY;

		public float BaseRotation;
		public Vector2 BasePosition;

		public Item()
		{
			AdvancedRotation = Mathf.RandomFloat(Match3GlobalEnvironment.Instance.Config.MarblesMinRotation, Match3GlobalEnvironment.Instance.Config.MarblesMaxRotation);
			AdvancedScaleFactor = Mathf.RandomFloat(Match3GlobalEnvironment.Instance.Config.MarblesMinScale, Match3GlobalEnvironment.Instance.Config.MarblesMaxScale);
			AdvancedScaleFactorInsideBlocker = Match3GlobalEnvironment.Instance.Config.BlockedMarblesScale;
			AdvancedPositionOffsetY = Match3GlobalEnvironment.Instance.Config.MarblesPositionOffsetY;
		}

		/// <summary>
		/// Disposes any existing adjuster for the same widget id before replacing it, so the widget
		/// does not end up with two sets of update handlers. A null node, or a node that is not a
		/// widget, is ignored.
		/// </summary>
		public void AdjustFallAnimation(Node node)
		{
			var widget = node?.AsWidget;
			if (widget == null) return;
			if (fallAnimationAdjusters.TryGetValue(widget.Id, out var adjuster)) {
				adjuster.Dispose();
			}
			fallAnimationAdjusters[widget.Id] = new FallAnimationAdjuster(this, widget);
		}

		/// <summary>
		/// Returns false, and blends nothing, when no adjuster is registered for this widget id.
		/// </summary>
		public bool TryBlendFallAnimation(string widgetId, string animation)
		{
			if (fallAnimationAdjusters.TryGetValue(widgetId, out var adjuster)) {
				adjuster.BlendInto(animation);
				return true;
			}

			return false;
		}

		public void ResetFallAnimationAdjusting()
		{
			fallAnimationAdjusters.DisposeValuesAndClear();
		}

		/// <summary>
		/// Timer and reason are set together, so the reason always matches the latest timer.
		/// </summary>
		internal void SetAutoDestroyTimer(float value, DamageReason damageReason)
		{
			autoDestroyTimer = value;
			autoDestroyReason = damageReason;
		}

		internal Item Clone()
		{
			// Only the clone's teleports are cleared. The copy is shallow, so the adjuster
			// dictionary, widgets and slideHistory are shared.
			var result = (Item)MemberwiseClone();
			result.teleports = null;
			return result;
		}

		/// <summary>
		/// Resets only the reward flag; all other state stays as it is.
		/// </summary>
		internal void Clean()
		{
			withReward = false;
		}

		public bool withReward;

		public override string ToString()
		{
			return "Kind: " + kind.ToString();
		}

		internal List<Cell>[] slideHistory;
	}
}
