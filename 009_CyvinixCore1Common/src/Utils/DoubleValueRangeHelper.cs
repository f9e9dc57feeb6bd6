/*
 * Holds an interval over doubles whose left and right borders are each inclusive, exclusive or
 * unbounded, and tests single values against it. Settings come from the constructor,
 * deserialization or SyncSetWith, and Check evaluates them afresh on each call.
 */
using System;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Для указания диапазона десятичных чисел и проверки включения целого числа в диапазон.
	///
	/// For specifying a range of the decimal numbers and check include integer number in range.
	/// </summary>
	[TangerineTooltip("Для указания диапазона десятичных чисел и проверки включения целого числа в диапазон.\n\nFor specifying a range of the decimal numbers and check include integer number in range.")]
	public class DoubleValueRangeHelper
	{
		/// <summary>
		/// Include makes a border part of the interval, Exclude leaves it out, and Infinity ignores
		/// that border's value entirely.
		/// </summary>
		public enum EntryType
		{
			Include,
			Exclude,
			Infinity
		}

		/// <summary>
		/// Lower limit compared in Check; ignored when LeftBorderType is Infinity.
		/// </summary>
		private double leftBorderValue;
		[YuzuMember]
		[TangerineTooltip("Задать целое значения для левой границе\n\nTo set an int left border value.")]
		public double LeftBorderValue
		{
			get => leftBorderValue;
			[Obsolete("Yuzu Only")]
			set => leftBorderValue = value;
		}

		private EntryType leftBorderType;
		[YuzuMember]
		[TangerineTooltip("Задать тип для левой границе\n\nTo set the type of left border.")]
		public EntryType LeftBorderType
		{
			get => leftBorderType;
			[Obsolete("Yuzu Only")]
			set => leftBorderType = value;
		}

		/// <summary>
		/// Upper limit compared in Check; ignored when RightBorderType is Infinity.
		/// </summary>
		private double rightBorderValue;
		[YuzuMember]
		[TangerineTooltip("Задать целое значения для правой границе\n\nTo set an int right border value.")]
		public double RightBorderValue
		{
			get => rightBorderValue;
			[Obsolete("Yuzu Only")]
			set => rightBorderValue = value;
		}

		private EntryType rightBorderType;
		[YuzuMember]
		[TangerineTooltip("Задать тип для правой границе\n\nTo set the type of right border.")]
		public EntryType RightBorderType
		{
			get => rightBorderType;
			[Obsolete("Yuzu Only")]
			set => rightBorderType = value;
		}

		[Obsolete("Yuzu only")]
		public DoubleValueRangeHelper()
		{

		}

		/// <summary>
		/// Values are stored as given, with no check that the left border lies below the right one.
		/// </summary>
		public DoubleValueRangeHelper(double leftBorderValue, EntryType leftBorderType, double rightBorderValue, EntryType rightBorderType)
		{
			LeftBorderValue = leftBorderValue;
			LeftBorderType = leftBorderType;
			RightBorderValue = rightBorderValue;
			RightBorderType = rightBorderType;
		}

		public bool Check(double checkPoint)
		{
			// The right border type picks the outer branch and the left type the inner one.
			// Example: left 0 Include with right 10 Exclude accepts 0 and 9.99 but rejects 10.
			// With both borders bounded and left above right, no value passes; a NaN checkPoint
			// fails every comparison, so only the Infinity-Infinity case accepts it. Out-of-range
			// enum values throw ArgumentOutOfRangeException.
			return RightBorderType switch
			{
				EntryType.Include => LeftBorderType switch
				{
					EntryType.Infinity => checkPoint <= RightBorderValue,
					EntryType.Include => checkPoint >= LeftBorderValue && checkPoint <= RightBorderValue,
					EntryType.Exclude => checkPoint > LeftBorderValue && checkPoint <= RightBorderValue,
					_ => throw new ArgumentOutOfRangeException()
				},
				EntryType.Exclude => LeftBorderType switch
				{
					EntryType.Infinity => checkPoint < RightBorderValue,
					EntryType.Include => checkPoint >= LeftBorderValue && checkPoint < RightBorderValue,
					EntryType.Exclude => checkPoint > LeftBorderValue && checkPoint < RightBorderValue,
					_ => throw new ArgumentOutOfRangeException()
				},
				EntryType.Infinity => LeftBorderType switch
				{
					EntryType.Infinity => true,
					EntryType.Include => checkPoint >= LeftBorderValue,
					EntryType.Exclude => checkPoint > LeftBorderValue,
					_ => throw new ArgumentOutOfRangeException()
				},
				_ => throw new ArgumentOutOfRangeException()
			};
		}

		[PublicAPI]
		public void SyncSetWith(DoubleValueRangeHelper another)
		{
			// A null source leaves the current borders unchanged.
			if (another == null)
			{
				return;
			}

			LeftBorderValue = another.LeftBorderValue;
			LeftBorderType = another.LeftBorderType;
			RightBorderValue = another.RightBorderValue;
			RightBorderType = another.RightBorderType;
		}
	}
}
