/*
 * Abstract base for components that format up to three numbers into a string with a pattern;
 * subclasses write that string to a target in FillStateInner. Each number has a serialized float
 * and a provider-set double, and a NaN provider value means the float is used. The first number
 * arrives through INumberAcceptor. The second and third arrive through acceptors that FindById
 * hands out for Number1Id and Number2Id. FillStateHelper is built in the constructor with
 * FillStateInner as its callback. It is started on build and owner attach, stopped on detach, and
 * notified on OnAnimated and on every provider write.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public abstract class NumberToBaseComponent<C> : CitronComponent<C>, INumberAcceptor, IMultiReferencableComponent<INumberAcceptor>
		where C: NumberToBaseComponent<C>
	{
		/// <summary>
		/// Fixed culture used only by the NumberPattern branch of CalculateText, so that output
		/// uses ru-RU separators whatever the device culture.
		/// </summary>
		protected static readonly CultureInfo defaultNumberCulture = CultureInfo.CreateSpecificCulture("ru-RU");

		[YuzuMember]
		public string Pattern
		{
			get { return pattern; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref pattern, value);
			}
		}
		/// <summary>
		/// The default pattern shows only the first number.
		/// </summary>
		private string pattern = "{0}";

		private string numberPattern;

		[YuzuMember]
		[TangerineTooltip("Паттерн форматирования чисел, пример формата: #.##\n\nPattern for formatting numbers, for example: #.##")]
		public string NumberPattern
		{
			get { return numberPattern; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref numberPattern, value);
			}
		}

		private string id;

		[YuzuMember]
		[TangerineStaticProperty]
		public string Id
		{
			get { return id; }
			[Obsolete("Yuzu Only")]
			set
			{
				id = value;
			}
		}

		private string number1Id;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Идентификатор этого компонента, но, когда надо передать в него второе число,\nкоторое будет вставляться в паттерн по формату {1}\nThe identifier of this component, but when it is necessary to transfer\na second number to it, which will be inserted into the pattern in the format {1}")]
		public string Number1Id
		{
			get { return number1Id; }
			[Obsolete("Yuzu Only")]
			set
			{
				number1Id = value;
			}
		}

		private string number2Id;

		[YuzuMember]
		[TangerineStaticProperty]
		[TangerineTooltip("Идентификатор этого компонента, но, когда надо передать в него второе число,\nкоторое будет вставляться в паттерн по формату {2}\nThe identifier of this component, but when it is necessary to transfer\na second number to it, which will be inserted into the pattern in the format {2}")]
		public string Number2Id
		{
			get { return number2Id; }
			[Obsolete("Yuzu Only")]
			set
			{
				number2Id = value;
			}
		}

		double INumberAcceptor.Number
		{
			set { NumberByProvider = value; }
		}

		private float number;

		[YuzuMember]
		public float Number
		{
			get { return number; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref number, value);
			}
		}
		private double numberByProvider = double.NaN;

		public double NumberByProvider
		{
			get { return numberByProvider; }
			set { FillStateHelper.SetField(ref numberByProvider, value); }
		}
		public double NumberActual => double.IsNaN(numberByProvider) ? number : numberByProvider;

		private float number1;

		[YuzuMember]
		public float Number1
		{
			get { return number1; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref number1, value);
			}
		}
		private double number1ByProvider = double.NaN;

		public double Number1ByProvider
		{
			get { return number1ByProvider; }
			set { FillStateHelper.SetField(ref number1ByProvider, value); }
		}
		public double Number1Actual => double.IsNaN(number1ByProvider) ? number1 : number1ByProvider;
		private float number2;

		[YuzuMember]
		public float Number2
		{
			get { return number2; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref number2, value);
			}
		}
		private double number2ByProvider = double.NaN;

		public double Number2ByProvider
		{
			get { return number2ByProvider; }
			set { FillStateHelper.SetField(ref number2ByProvider, value); }
		}
		public double Number2Actual => double.IsNaN(number2ByProvider) ? number2 : number2ByProvider;

		/// <summary>
		/// -1 means no fixed number of decimals. The editor range is -1 to 6.
		/// </summary>
		private int precision = -1;

		[YuzuMember]
		[TangerineValidRange(-1, 6)]
		public int Precision
		{
			get { return precision; }
			[Obsolete("Yuzu Only")]
			set
			{
				this.SetAnimatedField(ref precision, value);
			}
		}

		public string LocalizedPattern => Pattern.Localize();

		[UsedImplicitly]
		protected readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> FillStateHelper;

		public NumberToBaseComponent() : base()
		{
			FillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true, false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (Owner != null)
				FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			else
				FillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			FillStateHelper.ModelChanged();
		}

		protected abstract void FillStateInner(bool animated);

		protected virtual string CalculateText()
		{
			// A NumberPattern overrides everything else: only the first number is formatted, and
			// Pattern and the other two numbers are ignored. Example: 1234.5 with "#.##" gives
			// "1234,5" in ru-RU.
			if (!string.IsNullOrEmpty(NumberPattern))
			{
				return NumberActual.ToString(NumberPattern, defaultNumberCulture);
			}
			else if (Precision != -1)
			{
				// Each number is formatted with Precision fixed decimals in the current culture
				// and then placed at {0}, {1} and {2}. Example: Precision 2 turns 3.14159 into
				// "3.14" with the current decimal separator.
				return string.Format(LocalizedPattern, NumberActual.ToString($"F{Precision}"), Number1Actual.ToString($"F{Precision}"), Number2Actual.ToString($"F{Precision}"));
			}
			else
			{
				// Default double formatting in the current culture. string.Format throws
				// FormatException for malformed braces or an index above 2.
				return string.Format(LocalizedPattern, NumberActual, Number1Actual, Number2Actual);
			}
		}

		/// <summary>
		/// Yields one acceptor when componentId matches Number1Id or Number2Id and none otherwise.
		/// Number1Id is checked first, so it wins if both Ids are equal. Acceptors are created on
		/// first request and cached, so repeated lookups return the same instance. As an iterator,
		/// the body runs only when the result is enumerated.
		/// </summary>
		IEnumerable<INumberAcceptor> IMultiReferencableComponent<INumberAcceptor>.FindById(string componentId)
		{
			if (componentId == Number1Id)
			{
				if (number1DelegatableNumberAcceptor == null) {
					number1DelegatableNumberAcceptor = new DelegatableNumberAcceptor(value => Number1ByProvider = value);
				}
				yield return number1DelegatableNumberAcceptor;
			}
			else if (componentId == Number2Id)
			{
				if (number2DelegatableNumberAcceptor == null) {
					number2DelegatableNumberAcceptor = new DelegatableNumberAcceptor(value => Number2ByProvider = value);
				}
				yield return number2DelegatableNumberAcceptor;
			}
		}
		private DelegatableNumberAcceptor number0DelegatableNumberAcceptor;
		private DelegatableNumberAcceptor number1DelegatableNumberAcceptor;
		private DelegatableNumberAcceptor number2DelegatableNumberAcceptor;
	}
}
