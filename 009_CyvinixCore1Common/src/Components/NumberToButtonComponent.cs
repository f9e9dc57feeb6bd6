/*
 * Writes the formatted number text into Button widgets. The targets are the owner's descendants
 * whose Id equals ButtonId, or, when ButtonId is empty, the owner itself if it is a Button. The
 * list is rebuilt in OnBuilt before base.OnBuilt starts FillStateHelper, so the first fill already
 * sees the buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Нужен для того чтоб можно было присваивать числа в текст кнопки с учетом патерна ввода.\nТак же он ищет все вложенные кнопки.\n\nIt is needed in order to be able to assign numbers to the button text,\ntaking into account the input pattern. It also searches for all nested buttons.")]
	public sealed class NumberToButtonComponent : NumberToBaseComponent<NumberToButtonComponent>
	{
		[YuzuMember]
		public string ButtonId
		{
			get { return buttonId; }
			[Obsolete("Yuzu Only")]
			set
			{
				buttonId = value;
			}
		}
		private string buttonId;

		private List<Button> buttons;

		public NumberToButtonComponent()
		{
			buttons = new List<Button>();
		}

		protected override void OnBuilt()
		{
			// Clearing first prevents duplicates when OnBuilt runs again.
			buttons.Clear();
			if (Owner != null)
			{
				if (!string.IsNullOrEmpty(ButtonId))
				{
					buttons.AddRange(Owner.Descendants.OfType<Button>().Where(n => n.Id == ButtonId));
				}
				else
				{
					if (Owner is Button)
					{
						buttons.Add(Owner as Button);
					}
				}
			}
			// Must come after collection, because base.OnBuilt starts the helper that calls
			// FillStateInner.
			base.OnBuilt();
		}

		protected override void FillStateInner(bool animated)
		{
			foreach (var button in buttons)
			{
				// Text is recomputed for each button. A FormatException from CalculateText
				// propagates from this method.
				button.Text = CalculateText();
			}
		}
	}
}
