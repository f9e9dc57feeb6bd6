using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	/// <summary>
	/// Base class for components behavior open on click wires object.
	/// </summary>
	public abstract partial class BaseOnClickComponent<C> : CitronComponent<C>, IPropertyLocker where C : BaseOnClickComponent<C>
	{
		private readonly LimeReferenceHelper<Widget> onClickNodeReferenceHelper;

		public BaseOnClickComponent()
		{
			onClickNodeReferenceHelper = new LimeReferenceHelper<Widget>(this, "", ReferenceTargetPathTypeEnum.Relative, true, false, null);
			CtorPartial();
		}

		/// <summary>
		/// Invokes when the node's click event happen.
		/// </summary>
		protected abstract void OnClick();
	}
}
