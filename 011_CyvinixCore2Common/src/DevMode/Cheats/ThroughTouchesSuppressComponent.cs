/*
 * An editor component that, while Enabled and its owner is in the game, holds a lock on
 * ThroughTouchesSuppressLock of the fragment closest to its owner. The FillStateHelper is started
 * and stopped as in-game ownership changes, and builds and animation updates ask it to refill,
 * which runs FillStateInner. That method moves the lock when the closest fragment changes and
 * frees it in every other case.
 */
using System;
using Yuzu;
using JetBrains.Annotations;
using Lime;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;

#pragma warning disable 618

namespace Cyvinix.Core2.Common.DevMode.Cheats
{
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("[Art]\nНужно чтоб поднять флаг фрагменту ThroughTouchesSuppressLock.\n\nIt is necessary to raise the flag to the ThroughTouchesSuppressLock fragment.")]
	public class ThroughTouchesSuppressComponent : CyvinixComponent<ThroughTouchesSuppressComponent>
	{
		readonly FillStateHelper fillStateHelper;
		LockHelper.ILock touchesLock;
		/// <summary>
		/// This is a weak reference, so the component does not keep the fragment alive. A collected
		/// target reads as null, which differs from the actual fragment and makes the lock be freed
		/// and taken again.
		/// </summary>
		System.WeakReference<Fragment> suppressedFragmentRef = null;

		[Obsolete("For Yuzu only")]
		bool enabled;
		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, ref value);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();

			fillStateHelper.ModelChanged(null, false);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
			}
			else
			{
				fillStateHelper.Stop();
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			fillStateHelper.ModelChanged(null, false);
		}

		void FillStateInner(bool animated)
		{
			if (Enabled && Owner?.IsInGame() == true)
			{
				Fragment actualFragment;
				if ((actualFragment = Fragment.FindClosestFragmentFor(Owner)) != null)
				{
					Fragment currentlySuppressedFragment = null;
					suppressedFragmentRef?.TryGetTarget(out currentlySuppressedFragment);

					// The lock is released and taken again whenever the closest fragment differs
					// from the one that currently holds it.
					if (currentlySuppressedFragment != actualFragment)
					{
						touchesLock?.Free();
						touchesLock = null;
						suppressedFragmentRef = null;
					}
					
					if (touchesLock == null)
					{
						actualFragment.ThroughTouchesSuppressLock.Lock(ref touchesLock);
						suppressedFragmentRef = new WeakReference<Fragment>(actualFragment);
					}
					
					return;
				}
			}
			
			// Reached when the component is disabled, its owner is out of the game or no fragment
			// is found, and releases any lock still held.
			if (touchesLock != null)
			{
				touchesLock?.Free();
				touchesLock = null;
				suppressedFragmentRef = null;
			}
		}

		public ThroughTouchesSuppressComponent()
		{
			fillStateHelper = new FillStateHelper(false, true, false, FillStateInner);
		}
	}
}
