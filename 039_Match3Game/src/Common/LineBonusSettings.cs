/*
 * Deserialized tuning for line bonuses: flags, projectile effect and animation ids, lock-falling
 * delays, and flight timing tables for each orientation. GetTime and GetProjectileBounds pick
 * VerticalLine or HorizontalLine depending on whether the direction is vertical. The chosen
 * FlySettings then picks its fast or normal table, keyed by line size.
 */
using Match3.Game.Extensions;
using Cyvinix.Core1.Common;
using System;
using System.Collections.Generic;
using Yuzu;

namespace Match3.Game.Common
{
	public class LineBonusSettings
	{
		/// <summary>
		/// Maps a line size to an array of timers, with separate tables for normal and fast flight.
		/// The constructor creates both dictionaries empty.
		/// </summary>
		public class FlySettings
		{
			private Dictionary<int, float[]> normal;
			private Dictionary<int, float[]> fast;

			[YuzuMember]
			public Dictionary<int, float[]> Normal {
				get { return normal; }
				[ObsoleteAttribute("Yuzu Only", true)]
				set { normal = value; }
			}

			[YuzuMember]
			public Dictionary<int, float[]> Fast {
				get { return fast; }
				[ObsoleteAttribute("Yuzu Only", true)]
				set { fast = value; }
			}

			public FlySettings()
			{
				normal = new Dictionary<int, float[]>();
				fast = new Dictionary<int, float[]>();
			}

			public float[] GetTime(int size, bool isFast)
			{
				var randomizer = isFast ? fast : normal;
				// A size with no entry logs an error and returns a zeroed array of that length, so
				// callers still get one timer per cell.
				if (!randomizer.TryGetValue(size, out var values)) {
					Log.Instance.Error($"Could not find timers for {size}-cell line bonus size");
					return new float[size];
				}
				// A short array is padded with zeros up to the requested size. For size 5 and 3
				// stored values, the result holds those 3 values followed by two zeros.
				if (values.Length < size) {
					Log.Instance.Error("Timers array size does not corresponding to the line bonus size");
					var repairedValues = new float[size];
					var index = Math.Min(size, values.Length);
					Array.Copy(values, repairedValues, index);
					return repairedValues;
				}
				// An array at least size long goes through Lime.Cloner.Clone and keeps any entries
				// beyond size.
				return Lime.Cloner.Clone(values);
			}

			/// <summary>
			/// Yields the smallest and largest line sizes configured in the chosen table, found by
			/// MinMax over its keys.
			/// </summary>
			public (int Min, int Max) GetProjectileBounds(bool isFast)
			{
				(isFast ? fast : normal).Keys.MinMax(out var min, out var max);
				return (min, max);
			}
		}

		[YuzuMember]
		public bool IsLongFlyMode {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public string ProjectileEffectId {
			get;
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public string ProjectileAnimationFastModeId {
			get;
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public string ProjectileAnimationModeId {
			get;
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public string ProjectileAnimationDirectionId {
			get;
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public string ProjectileStartMarkerId {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public bool RotateSequentialLine {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public bool IsLineBonusPassThroughHardBrick {
			get;
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public bool CascadeFalling {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float LineRotationDelay {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float LineBonusStartCellBreakTime {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float SlowLineBonusLockFallingTime {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float FastLineBonusLockFallingTime {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float SlowLineBonusStartCellLockFallingTime {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public float FastLineBonusStartCellLockFallingTime {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		[YuzuMember]
		public FlySettings VerticalLine {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}
		
		[YuzuMember]
		public FlySettings HorizontalLine {
			get; 
			[ObsoleteAttribute("Yuzu Only")]
			set;
		}

		/// <summary>
		/// Vertical directions read VerticalLine and every other direction reads HorizontalLine.
		/// Whichever one is chosen must have been set by deserialization, or the member access
		/// throws a NullReferenceException.
		/// </summary>
		public float[] GetTime(int size, Direction direction, bool isFast)
		{
			var flySettings = direction.IsVertical() ? VerticalLine : HorizontalLine;
			return flySettings.GetTime(size, isFast);
		}

		public (int Min, int Max) GetProjectileBounds(Direction direction, bool isFast)
		{
			var flySettings = direction.IsVertical() ? VerticalLine : HorizontalLine;
			return flySettings.GetProjectileBounds(isFast);
		}
	}
}
