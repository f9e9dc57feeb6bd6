/*
 * Holds settings for a color damager bonus that Yuzu fills from data: timings, behaviour flags,
 * effect, animation and marker ids, plus one ActivationSettings per bonus kind.
 * GetActivationSettings picks the ActivationSettings for an ItemKind and falls back to Default.
 * Each ActivationSettings turns its PrimaryDirection and InnerDirection pair into an order for
 * visiting every cell of an inclusive rectangle. If the pair has no matching order, it falls back
 * to a shuffled or an empty sequence. Every property's setter is marked obsolete, so assigning it
 * from ordinary code compiles with a warning, while Yuzu can still write it during
 * deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using Lime;
using Yuzu;
namespace Match3.Game.Common
{
	public class ColorDamagerSettings
	{
		/// <summary>
		/// One traversal setup. InnerDirection sets the direction of travel along a single line of
		/// cells, and PrimaryDirection sets the direction in which successive lines advance. Up
		/// lowers Y, Down raises Y, Left lowers X and Right raises X.
		/// </summary>
		public class ActivationSettings
		{
			private Direction primaryDirection;
			private Direction innerDirection;
			/// <summary>
			/// The two batch values and the two flags below are only stored and exposed here; no
			/// method in this class reads them.
			/// </summary>
			private int batchMaxSize;
			private float batchInterval;
			private bool isNewLineResetBatch;
			private bool singleDamageFromAllSpawned;
			/// <summary>
			/// Every property in this class follows this shape: a plain getter and a setter marked
			/// obsolete that writes the backing field unchanged, with no validation.
			/// </summary>
			[YuzuMember]
			public Direction PrimaryDirection
			{
				get
				{
					return primaryDirection;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					primaryDirection = value;
				}
			}
			[YuzuMember]
			public Direction InnerDirection
			{
				get
				{
					return innerDirection;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					innerDirection = value;
				}
			}
			[YuzuMember]
			public int BatchMaxSize
			{
				get
				{
					return batchMaxSize;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					batchMaxSize = value;
				}
			}
			[YuzuMember]
			public float BatchInterval
			{
				get
				{
					return batchInterval;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					batchInterval = value;
				}
			}
			[YuzuMember]
			public bool IsNewLineResetBatch
			{
				get
				{
					return isNewLineResetBatch;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					isNewLineResetBatch = value;
				}
			}
			[YuzuMember]
			public bool SingleDamageFromAllSpawned
			{
				get
				{
					return singleDamageFromAllSpawned;
				}
				[System.Obsolete("Yuzu Only")]
				set
				{
					singleDamageFromAllSpawned = value;
				}
			}
			/// <summary>
			/// Returns the directed order when the direction pair is supported; otherwise it
			/// returns every cell of the rectangle in shuffled order.
			/// </summary>
			public IEnumerable<IntVector2> EnumerateCoordinatesOrRandom(IntVector2 low, IntVector2 high)
			{
				return EnumerateCoordinatesOrDefault(low, high, Random);
			}
			/// <summary>
			/// Returns the directed order when the direction pair is supported; otherwise it
			/// returns no cells at all, so callers can tell an unsupported pair apart from a real
			/// order.
			/// </summary>
			public IEnumerable<IntVector2> EnumerateCoordinatesOrEmpty(IntVector2 low, IntVector2 high)
			{
				return EnumerateCoordinatesOrDefault(low, high, Empty);
			}
			private IEnumerable<IntVector2> EnumerateCoordinatesOrDefault(IntVector2 low, IntVector2 high, System.Func<IntVector2, IntVector2, IEnumerable<IntVector2>> @default)
			{
				return InnerDirection switch
				{
					Direction.Up => PrimaryDirection switch
					{
						Direction.Left => ToUpLeft(low, high), 
						Direction.Right => ToUpRight(low, high), 
						_ => @default(low, high), 
					}, 
					Direction.Down => PrimaryDirection switch
					{
						Direction.Left => ToDownLeft(low, high), 
						Direction.Right => ToDownRight(low, high), 
						_ => @default(low, high), 
					}, 
					Direction.Left => PrimaryDirection switch
					{
						Direction.Up => ToLeftUp(low, high), 
						Direction.Down => ToLeftDown(low, high), 
						_ => @default(low, high), 
					}, 
					Direction.Right => PrimaryDirection switch
					{
						Direction.Up => ToRightUp(low, high), 
						Direction.Down => ToRightDown(low, high), 
						_ => @default(low, high), 
					}, 
					_ => @default(low, high), 
				};
			}
			/// <summary>
			/// Fallback that yields no cells, whatever the bounds.
			/// </summary>
			private static IEnumerable<IntVector2> Empty(IntVector2 low, IntVector2 high)
			{
				return Enumerable.Empty<IntVector2>();
			}
			/// <summary>
			/// Fallback that hands the row-by-row order from ToRightDown to Toolbox.Shuffle, so it
			/// covers the same cells as the directed orders.
			/// </summary>
			private static IEnumerable<IntVector2> Random(IntVector2 low, IntVector2 high)
			{
				return Toolbox.Shuffle(ToRightDown(low, high));
			}
			/// <summary>
			/// Rows go from low.Y up to high.Y, and each row runs from low.X to high.X. For low
			/// (0,0) and high (1,1), this yields (0,0), (1,0), (0,1), (1,1).
			/// </summary>
			private static IEnumerable<IntVector2> ToRightDown(IntVector2 low, IntVector2 high)
			{
				for (int y = low.Y; y <= high.Y; y++)
				{
					for (int x = low.X; x <= high.X; x++)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Rows go from high.Y down to low.Y, and each row runs from low.X to high.X. For low
			/// (0,0) and high (1,1), this yields (0,1), (1,1), (0,0), (1,0).
			/// </summary>
			private static IEnumerable<IntVector2> ToRightUp(IntVector2 low, IntVector2 high)
			{
				for (int y = high.Y; y >= low.Y; y--)
				{
					for (int x = low.X; x <= high.X; x++)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Rows go from low.Y to high.Y, and each row runs from high.X down to low.X. For low
			/// (0,0) and high (1,1), this yields (1,0), (0,0), (1,1), (0,1).
			/// </summary>
			private static IEnumerable<IntVector2> ToLeftDown(IntVector2 low, IntVector2 high)
			{
				for (int y = low.Y; y <= high.Y; y++)
				{
					for (int x = high.X; x >= low.X; x--)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Rows go from high.Y down to low.Y, and each row runs from high.X down to low.X,
			/// which is the exact reverse of ToRightDown.
			/// </summary>
			private static IEnumerable<IntVector2> ToLeftUp(IntVector2 low, IntVector2 high)
			{
				for (int y = high.Y; y >= low.Y; y--)
				{
					for (int x = high.X; x >= low.X; x--)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Columns are the outer loop here, going from high.X down to low.X, and each column
			/// runs from high.Y down to low.Y. For low (0,0) and high (1,1), this yields (1,1),
			/// (1,0), (0,1), (0,0).
			/// </summary>
			private static IEnumerable<IntVector2> ToUpLeft(IntVector2 low, IntVector2 high)
			{
				for (int x = high.X; x >= low.X; x--)
				{
					for (int y = high.Y; y >= low.Y; y--)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Columns go from low.X to high.X, and each column runs from high.Y down to low.Y.
			/// </summary>
			private static IEnumerable<IntVector2> ToUpRight(IntVector2 low, IntVector2 high)
			{
				for (int x = low.X; x <= high.X; x++)
				{
					for (int y = high.Y; y >= low.Y; y--)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Columns go from high.X down to low.X, and each column runs from low.Y to high.Y.
			/// </summary>
			private static IEnumerable<IntVector2> ToDownLeft(IntVector2 low, IntVector2 high)
			{
				for (int x = high.X; x >= low.X; x--)
				{
					for (int y = low.Y; y <= high.Y; y++)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
			/// <summary>
			/// Columns go from low.X to high.X, and each column runs from low.Y to high.Y. For low
			/// (0,0) and high (1,1), this yields (0,0), (0,1), (1,0), (1,1).
			/// </summary>
			private static IEnumerable<IntVector2> ToDownRight(IntVector2 low, IntVector2 high)
			{
				for (int x = low.X; x <= high.X; x++)
				{
					for (int y = low.Y; y <= high.Y; y++)
					{
						yield return new IntVector2(x, y);
					}
				}
			}
		}
		/// <summary>
		/// These timing values are kept as raw floats. This class applies no unit, range or
		/// ordering check, so a min delay above a max delay is stored unchanged.
		/// </summary>
		private float lockFromFallingTimeBeforeDetonation;
		private float lockFromFallingTimeAfterDetonation;
		private float detonationAutoBreakTime;
		private float beamsSpreadingExpectedTime;
		private float beamsSpreadingAssuredTime;
		private float beamSpreadingMinDelay;
		private float beamSpreadingMaxDelay;
		private float delayBeforeSpreadingStarts;
		private float delayBeforeFadeHide;
		private float delayBeforeDie;
		private float delayAfterDie;
		/// <summary>
		/// Behaviour switches. Like the other value fields, each one keeps its default of false or
		/// zero unless the data sets it.
		/// </summary>
		private bool canActivateByTap;
		private int turnsToColorize;
		private bool colorizePreferHitGoal;
		private bool colorizeAvoidHitGoal;
		private bool isBurstDamagesTrash;
		private bool isFlickeringItemVulnerable;
		private bool selectMajorItemKindFromBoardByHit;
		/// <summary>
		/// Ids for markers, effects, animations and a widget. Any id the data leaves out stays
		/// null, and callers receive that null through the getters.
		/// </summary>
		private string bonusDieMarkerId;
		private string targetEffectId;
		private string targetEffectShowMarkerId;
		private string targetEffectHideMarkerId;
		private string targetAnimationId;
		private string fadeEffectId;
		private string fadeEffectShowMarkerId;
		private string fadeEffectHideMarkerId;
		private string fireBoardBombComboAnimationId;
		private string fireBoardAnimationId;
		private string lightEffectId;
		private string lightEffectStartMarkerId;
		private string beamEffectId;
		private string boltEffectId;
		private string beamStartMarkerId;
		private string beamStartFastMarkerId;
		private string beamTouchTargetMarkerId;
		private string colorizeWidgetId;
		/// <summary>
		/// Activation settings per bonus kind. Any of these may be null if the data omits it, and
		/// GetActivationSettings passes that null on without substituting Default.
		/// </summary>
		private ActivationSettings @default;
		private ActivationSettings horizontalLine;
		private ActivationSettings verticalLine;
		private ActivationSettings areaBomb;
		private ActivationSettings kite;
		[YuzuMember]
		public float LockFromFallingTimeBeforeDetonation
		{
			get
			{
				return lockFromFallingTimeBeforeDetonation;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				lockFromFallingTimeBeforeDetonation = value;
			}
		}
		[YuzuMember]
		public float LockFromFallingTimeAfterDetonation
		{
			get
			{
				return lockFromFallingTimeAfterDetonation;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				lockFromFallingTimeAfterDetonation = value;
			}
		}
		[YuzuMember]
		public float DetonationAutoBreakTime
		{
			get
			{
				return detonationAutoBreakTime;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				detonationAutoBreakTime = value;
			}
		}
		[YuzuMember]
		public float BeamsSpreadingExpectedTime
		{
			get
			{
				return beamsSpreadingExpectedTime;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamsSpreadingExpectedTime = value;
			}
		}
		[YuzuMember]
		public float BeamsSpreadingAssuredTime
		{
			get
			{
				return beamsSpreadingAssuredTime;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamsSpreadingAssuredTime = value;
			}
		}
		[YuzuMember]
		public float BeamSpreadingMinDelay
		{
			get
			{
				return beamSpreadingMinDelay;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamSpreadingMinDelay = value;
			}
		}
		[YuzuMember]
		public float BeamSpreadingMaxDelay
		{
			get
			{
				return beamSpreadingMaxDelay;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamSpreadingMaxDelay = value;
			}
		}
		[YuzuMember]
		public float DelayBeforeSpreadingStarts
		{
			get
			{
				return delayBeforeSpreadingStarts;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				delayBeforeSpreadingStarts = value;
			}
		}
		[YuzuMember]
		public float DelayBeforeFadeHide
		{
			get
			{
				return delayBeforeFadeHide;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				delayBeforeFadeHide = value;
			}
		}
		[YuzuMember]
		public float DelayBeforeDie
		{
			get
			{
				return delayBeforeDie;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				delayBeforeDie = value;
			}
		}
		[YuzuMember]
		public float DelayAfterDie
		{
			get
			{
				return delayAfterDie;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				delayAfterDie = value;
			}
		}
		[YuzuMember]
		public bool CanActivateByTap
		{
			get
			{
				return canActivateByTap;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				canActivateByTap = value;
			}
		}
		[YuzuMember]
		public int TurnsToColorize
		{
			get
			{
				return turnsToColorize;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				turnsToColorize = value;
			}
		}
		[YuzuMember]
		public bool ColorizePreferHitGoal
		{
			get
			{
				return colorizePreferHitGoal;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				colorizePreferHitGoal = value;
			}
		}
		[YuzuMember]
		public bool ColorizeAvoidHitGoal
		{
			get
			{
				return colorizeAvoidHitGoal;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				colorizeAvoidHitGoal = value;
			}
		}
		[YuzuMember]
		public bool IsBurstDamagesTrash
		{
			get
			{
				return isBurstDamagesTrash;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				isBurstDamagesTrash = value;
			}
		}
		[YuzuMember]
		public bool IsFlickeringItemVulnerable
		{
			get
			{
				return isFlickeringItemVulnerable;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				isFlickeringItemVulnerable = value;
			}
		}
		[YuzuMember]
		public bool SelectMajorItemKindFromBoardByHit
		{
			get
			{
				return selectMajorItemKindFromBoardByHit;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				selectMajorItemKindFromBoardByHit = value;
			}
		}
		[YuzuMember]
		public string BonusDieMarkerId
		{
			get
			{
				return bonusDieMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				bonusDieMarkerId = value;
			}
		}
		[YuzuMember]
		public string TargetEffectId
		{
			get
			{
				return targetEffectId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				targetEffectId = value;
			}
		}
		[YuzuMember]
		public string TargetEffectShowMarkerId
		{
			get
			{
				return targetEffectShowMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				targetEffectShowMarkerId = value;
			}
		}
		[YuzuMember]
		public string TargetEffectHideMarkerId
		{
			get
			{
				return targetEffectHideMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				targetEffectHideMarkerId = value;
			}
		}
		[YuzuMember]
		public string TargetAnimationId
		{
			get
			{
				return targetAnimationId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				targetAnimationId = value;
			}
		}
		[YuzuMember]
		public string FadeEffectId
		{
			get
			{
				return fadeEffectId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				fadeEffectId = value;
			}
		}
		[YuzuMember]
		public string FadeEffectShowMarkerId
		{
			get
			{
				return fadeEffectShowMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				fadeEffectShowMarkerId = value;
			}
		}
		[YuzuMember]
		public string FadeEffectHideMarkerId
		{
			get
			{
				return fadeEffectHideMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				fadeEffectHideMarkerId = value;
			}
		}
		[YuzuMember]
		public string FireBoardBombComboAnimationId
		{
			get
			{
				return fireBoardBombComboAnimationId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				fireBoardBombComboAnimationId = value;
			}
		}
		[YuzuMember]
		public string FireBoardAnimationId
		{
			get
			{
				return fireBoardAnimationId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				fireBoardAnimationId = value;
			}
		}
		[YuzuMember]
		public string LightEffectId
		{
			get
			{
				return lightEffectId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				lightEffectId = value;
			}
		}
		[YuzuMember]
		public string LightEffectStartMarkerId
		{
			get
			{
				return lightEffectStartMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				lightEffectStartMarkerId = value;
			}
		}
		[YuzuMember]
		public string BeamEffectId
		{
			get
			{
				return beamEffectId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamEffectId = value;
			}
		}
		[YuzuMember]
		public string BoltEffectId
		{
			get
			{
				return boltEffectId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				boltEffectId = value;
			}
		}
		[YuzuMember]
		public string BeamStartMarkerId
		{
			get
			{
				return beamStartMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamStartMarkerId = value;
			}
		}
		[YuzuMember]
		public string BeamStartFastMarkerId
		{
			get
			{
				return beamStartFastMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamStartFastMarkerId = value;
			}
		}
		[YuzuMember]
		public string BeamTouchTargetMarkerId
		{
			get
			{
				return beamTouchTargetMarkerId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				beamTouchTargetMarkerId = value;
			}
		}
		[YuzuMember]
		public string ColorizeWidgetId
		{
			get
			{
				return colorizeWidgetId;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				colorizeWidgetId = value;
			}
		}
		[YuzuMember]
		public ActivationSettings Default
		{
			get
			{
				return @default;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				@default = value;
			}
		}
		[YuzuMember]
		public ActivationSettings HorizontalLine
		{
			get
			{
				return horizontalLine;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				horizontalLine = value;
			}
		}
		[YuzuMember]
		public ActivationSettings VerticalLine
		{
			get
			{
				return verticalLine;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				verticalLine = value;
			}
		}
		[YuzuMember]
		public ActivationSettings AreaBomb
		{
			get
			{
				return areaBomb;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				areaBomb = value;
			}
		}
		[YuzuMember]
		public ActivationSettings Kite
		{
			get
			{
				return kite;
			}
			[System.Obsolete("Yuzu Only")]
			set
			{
				kite = value;
			}
		}
		/// <summary>
		/// Maps a bonus kind to its activation settings. For example, ItemKind.HorizontalBomb
		/// returns HorizontalLine and ItemKind.Kite returns Kite, while every other kind, including
		/// ones added later, returns Default.
		/// </summary>
		public ActivationSettings GetActivationSettings(ItemKind bonusKind)
		{
			return bonusKind switch
			{
				ItemKind.HorizontalBomb => HorizontalLine, 
				ItemKind.VerticalBomb => VerticalLine, 
				ItemKind.AreaBomb => AreaBomb, 
				ItemKind.Kite => Kite, 
				_ => Default, 
			};
		}
	}
}
