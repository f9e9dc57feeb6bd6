/*
 * Registers an editor multi-component that holds ConditionalAnimation members. Its Animations
 * property builds a new collection from Members on each read and ignores assigned values, and
 * DontSerialize always returns false.
 */
using System.Collections.ObjectModel;
using Cyvinix.Core1.Common.Components;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Animation/")]
	[TangerineTooltip("[Art]\nВызывает нужную анимацию в зависимости от условий.\n\n" +
	                  "Calls the desired animation based on conditions.")]
	public class AnimateOnConditionsComponent : MultiComponent<ConditionalAnimation>
	{
		public AnimateOnConditionsComponent() : base(false)
		{
		}

		[YuzuMember]
		[YuzuSerializeIf(nameof(DontSerialize))]
		[TangerineIgnore]
		public ObservableCollection<ConditionalAnimation> Animations
		{
			// Each read copies Members into a new collection, so edits to the returned collection
			// do not change the members.
			get => new ObservableCollection<ConditionalAnimation>(Members);
			private set { }
		}

		public bool DontSerialize() => false;
	}
}
