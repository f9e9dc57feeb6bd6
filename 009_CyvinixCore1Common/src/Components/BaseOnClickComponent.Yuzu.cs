/*
 * Wires the referenced widget's Clicked event to OnClick through the reference helper, adding and
 * removing the handler.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public partial class BaseOnClickComponent<C>
	{
		private void CtorPartial()
		{
			onClickNodeReferenceHelper.Resetup(
				button => { button.Clicked += OnClick; },
				button => { button.Clicked -= OnClick; },
				null);
		}
	}
}
