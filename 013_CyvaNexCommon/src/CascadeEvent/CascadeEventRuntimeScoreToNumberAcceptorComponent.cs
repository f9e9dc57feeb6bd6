/*
 * Copies the score of a cascade event runtime session into every number display referenced in the
 * editor. A fill state helper drives this: it starts while the owning node is in the game and
 * stops otherwise, and the session subscription is dropped when the state is cleaned.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.CascadeEvent
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("CascadeEvent/")]
	[TangerineTooltip("Компонент, отображающий текущее количество заработанных, но не полученных очков.\n\nA component that displays the current number of points earned but not received.")]
	public partial class CascadeEventRuntimeScoreToNumberAcceptorComponent : CitronComponent<CascadeEventRuntimeScoreToNumberAcceptorComponent>, IPropertyLocker
	{
		private FillStateHelper fillStateHelper;

		private CascadeEventManager.RuntimeSessionItem sessionItem;

		private ISubscription runtimeSessionSubscription;

		private readonly LimeReferenceHelper<INumberAcceptor> numberAcceptorReferenceHelper;

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();
			Node owner = base.Owner;
			// A null owner is treated like one outside the game, so detaching the component stops
			// the helper.
			if (owner != null && IsInGamePattern.IsInGame(owner))
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		private void OnCleanState()
		{
			runtimeSessionSubscription?.Unsubscribe();
			runtimeSessionSubscription = null;
		}

		private void OnFillState(bool animated)
		{
			// Without a session there is nothing to show, and the referenced acceptors keep
			// whatever number they had.
			if (sessionItem == null)
			{
				return;
			}
			foreach (INumberAcceptor item in numberAcceptorReferenceHelper.EnumerateReferencedInstances())
			{
				item.Number = sessionItem.Score;
			}
		}

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineStaticProperty]
		public LimeReferenceHelper<INumberAcceptor> Number
		{
			get
			{
				return numberAcceptorReferenceHelper;
			}
			set
			{
				// The helper field is readonly and was created bound to this component under the
				// name Number, so incoming data is synced into it instead of replacing it.
				numberAcceptorReferenceHelper.SyncSetWith(value);
			}
		}

		public CascadeEventRuntimeScoreToNumberAcceptorComponent()
		{
			numberAcceptorReferenceHelper = new LimeReferenceHelper<INumberAcceptor>(this, "Number");
			CtorPartial();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external requests are locked, and only for Number: IsPropertyLocked("Number",
			// false) gives false while IsPropertyLocked("Number", true) gives true.
			if (!isExternal)
			{
				return false;
			}
			string text = propertyName;
			if (text == "Number")
			{
				return true;
			}
			return false;
		}

		private void CtorPartial()
		{
			fillStateHelper = new FillStateHelper(false, true, false, OnFillState, OnStartState, OnCleanState);
		}
	}
}
