/*
 * Writes the formatted number text into the owner when the owner implements IText. The sealed
 * class only closes the generic base over itself.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(IText))]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Нужен для того чтоб можно было присваивать числа в текст с учетом патерна ввода.\n\nIt is needed in order to be able to assign numbers to the text\ntaking into account the input pattern.")]
	public sealed class NumberToTextComponent : NumberToTextComponentBase<NumberToTextComponent>
	{
		public NumberToTextComponent() : base()
		{
		}
	}

	public class NumberToTextComponentBase<C> : NumberToBaseComponent<C>
		where C: NumberToTextComponentBase<C>
	{

		protected override void FillStateInner(bool animated)
		{
			// Owners that do not implement IText are left untouched.
			if (Owner is IText textWidget)
			{
				try
				{
					textWidget.Text = CalculateText();
				}
				catch (FormatException)
				{
					// A malformed Pattern shows this message instead of letting the
					// FormatException escape.
					textWidget.Text = $"Invalid format. Please check your \"Pattern\" string";
				}
			}
		}
	}
}
