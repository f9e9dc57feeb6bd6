/*
 * Copies text received through ITextAcceptor into the owning IText widget. The value is stored
 * through fillStateHelper, whose callback FillStateInner writes it out. Building the component or
 * attaching an owner starts the helper, and detaching stops it.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Транслирует полученный текст в текстовый виджет.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineAllowedParentTypes(typeof(IText))]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Транслирует полученный текст в текстовый виджет.\n\nTranslates the received text into a text widget.")]
	public class StringAcceptorToTextComponent : CitronComponent<StringAcceptorToTextComponent>, ITextAcceptor, IReferencableComponent
	{
		[TangerineStaticProperty][YuzuMember] public string Id { get; [Obsolete("Yuzu Only")] set; }
		/// <summary>
		/// The text can only be set through the explicit ITextAcceptor interface.
		/// </summary>
		string ITextAcceptor.Text { set => fillStateHelper.SetField(ref text, value); }

		private string text;
		private FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;

		public StringAcceptorToTextComponent()
		{
			fillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(true,
				false, FillStateInner);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);
		}

		protected override void OnOwnerChanged(Node oldOwner)
		{
			base.OnOwnerChanged(oldOwner);

			if (Owner != null)
			{
				fillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
			else
			{
				fillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
			}
		}

		private void FillStateInner(bool animated)
		{
			// Owners that are not IText are skipped. A null text is written through unchanged.
			if (Owner is not IText textOwner) return;
			
			textOwner.Text = text;
		}
	}
}
