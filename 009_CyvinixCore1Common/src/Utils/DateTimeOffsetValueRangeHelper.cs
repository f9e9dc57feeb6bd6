/*
 * Tests whether a moment lies inside a window measured backwards from a reference time, with each
 * end of the window inclusive, exclusive or unbounded. Four serialized settings describe the
 * window; they come from a constructor, deserialization or SyncSetWith, and Check reads them
 * afresh on each call.
 */
using System;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Для указания временного диапазона относительно текущего времени.
	/// 
	/// To indicate a time range relative to the current time.
	/// </summary>
	[TangerineTooltip("Для указания временного диапазона относительно текущего времени.\n\nTo indicate a time range relative to the current time.")]
	public class DateTimeOffsetValueRangeHelper
	{
		/// <summary>
		/// Include compares a border with &lt;= or &gt;=, Exclude with &lt; or &gt;, and Infinity
		/// drops that border from the test. Include is the zero value, so a default-constructed
		/// instance holds it for both borders.
		/// </summary>
		public enum EntryType
		{
			Include,
			Exclude,
			Infinity
		}

		/// <summary>
		/// Farthest-back border, in seconds before the reference time; Check uses it as the upper
		/// limit on elapsed time.
		/// </summary>
		private double offsetToPastPeriodStartSec;
		[YuzuMember]
		[TangerineTooltip("Задать смещение для начал периода в прошлом.\n\nSet the offset for the start of the period in the past.")]
		public double OffsetToPastPeriodStartSec
		{
			get => offsetToPastPeriodStartSec;
			[Obsolete("Yuzu Only")]
			set => offsetToPastPeriodStartSec = value;
		}

		private EntryType offsetToPastPeriodStartType;
		[YuzuMember]
		[TangerineTooltip("Задать тип для начала периода в прошлом.\n\nSet the type for the start of the period in the past.")]
		public EntryType OffsetToPastPeriodStartType
		{
			get => offsetToPastPeriodStartType;
			[Obsolete("Yuzu Only")]
			set => offsetToPastPeriodStartType = value;
		}

		/// <summary>
		/// Nearest border, in seconds before the reference time; Check uses it as the lower limit
		/// on elapsed time.
		/// </summary>
		private double offsetToPastPeriodEndSec;
		[YuzuMember]
		[TangerineTooltip("Задать смещение для конца периода в прошлом.\n\nSet the offset for the end of the period in the past.")]
		public double OffsetToPastPeriodEndSec
		{
			get => offsetToPastPeriodEndSec;
			[Obsolete("Yuzu Only")]
			set => offsetToPastPeriodEndSec = value;
		}

		private EntryType offsetToPastPeriodEndType;
		[YuzuMember]
		[TangerineTooltip("Задать тип для конца периода в прошлом.\n\nSet the type for the end of the period in the past.")]
		public EntryType OffsetToPastPeriodEndType
		{
			get => offsetToPastPeriodEndType;
			[Obsolete("Yuzu Only")]
			set => offsetToPastPeriodEndType = value;
		}

		[Obsolete("Yuzu only")]
		public DateTimeOffsetValueRangeHelper()
		{

		}

		/// <summary>
		/// Takes the end border before the start border, the reverse of the field order, and stores
		/// the int offsets as doubles.
		/// </summary>
		public DateTimeOffsetValueRangeHelper(int offsetToPastPeriodEndSec, EntryType offsetToPastPeriodEndType,
			int offsetToPastPeriodStartSec, EntryType offsetToPastPeriodStartType
		)
		{
			OffsetToPastPeriodEndSec = offsetToPastPeriodEndSec;
			OffsetToPastPeriodEndType = offsetToPastPeriodEndType;
			OffsetToPastPeriodStartSec = offsetToPastPeriodStartSec;
			OffsetToPastPeriodStartType = offsetToPastPeriodStartType;
		}

		/// <summary>
		/// Проверить, входит ли указанная дата в указанный диапазон?
		/// </summary>
		public bool Check(DateTimeOffset now, DateTimeOffset checkDate)
		{
			// Elapsed seconds are positive when checkDate is before now and negative when it is
			// after, so a future date passes only when the end border is Infinity. Example: start
			// 3600 Include with end 60 Exclude accepts a date 600 seconds old (60 < 600 <= 3600)
			// but rejects one 60 seconds old. With zero offsets and both types Include, only an
			// elapsed time of exactly 0 passes.
			var diffInSec = (now - checkDate).TotalSeconds;

			// A type value outside the three enum members, such as a cast integer, throws
			// ArgumentOutOfRangeException.
			return OffsetToPastPeriodStartType switch
			{
				EntryType.Include => OffsetToPastPeriodEndType switch
				{
					EntryType.Infinity => diffInSec <= OffsetToPastPeriodStartSec,
					EntryType.Include => diffInSec >= OffsetToPastPeriodEndSec && diffInSec <= OffsetToPastPeriodStartSec,
					EntryType.Exclude => diffInSec > OffsetToPastPeriodEndSec && diffInSec <= OffsetToPastPeriodStartSec,
					_ => throw new ArgumentOutOfRangeException()
				},
				EntryType.Exclude => OffsetToPastPeriodEndType switch
				{
					EntryType.Infinity => diffInSec < OffsetToPastPeriodStartSec,
					EntryType.Include => diffInSec >= OffsetToPastPeriodEndSec && diffInSec < OffsetToPastPeriodStartSec,
					EntryType.Exclude => diffInSec > OffsetToPastPeriodEndSec && diffInSec < OffsetToPastPeriodStartSec,
					_ => throw new ArgumentOutOfRangeException()
				},
				EntryType.Infinity => OffsetToPastPeriodEndType switch
				{
					EntryType.Infinity => true,
					EntryType.Include => diffInSec >= OffsetToPastPeriodEndSec,
					EntryType.Exclude => diffInSec > OffsetToPastPeriodEndSec,
					_ => throw new ArgumentOutOfRangeException()
				},
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		[PublicAPI]
		public void SyncSetWith(DateTimeOffsetValueRangeHelper another)
		{
			// A null source leaves all four settings as they were.
			if (another == null)
			{
				return;
			}

			OffsetToPastPeriodEndSec = another.OffsetToPastPeriodEndSec;
			OffsetToPastPeriodEndType = another.OffsetToPastPeriodEndType;
			OffsetToPastPeriodStartSec = another.OffsetToPastPeriodStartSec;
			OffsetToPastPeriodStartType = another.OffsetToPastPeriodStartType;
		}
	}
}
