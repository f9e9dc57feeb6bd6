/*
 * Locks the click-node reference against external edits, while internal changes and every other
 * property stay unlocked.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core1.Common.Components
{
	public partial class BaseOnClickComponent<C> : IPropertyLocker where C : BaseOnClickComponent<C>
	{
		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// block setter, dropdown still can work
			if (!isExternal)
				return false;
			// Only OnClickNodeReference is listed here; any other name falls through to false.
			switch (propertyName)
			{
				case nameof(OnClickNodeReference):
					return true;
			}

			return false;
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		public LimeReferenceHelper<Widget> OnClickNodeReference
		{
			get => onClickNodeReferenceHelper;
			set => onClickNodeReferenceHelper.SyncSetWith(value);
		}
	}
}
