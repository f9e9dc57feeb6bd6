/*
 * Keeps a lock on ActivityManager's PreventActivityStopLock while Enabled is true and the owner is
 * in game, and releases it otherwise. Moving in or out of the game starts or stops
 * fillStateHelper. Changes to the animated Enabled field reach FillStateInner through
 * ModelChanged.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Нужен для того чтоб сказать активи что нельзя завершаться.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
	[TangerineTooltip("Нужен для того чтоб сказать активи что нельзя завершаться.\n\n" +
					"It is needed in order to tell the activists that it is impossible to end.")]
	public class PreventActivityStopComponent : CitronComponent<PreventActivityStopComponent>
	{
		[YuzuMember]
		public bool Enabled
		{
			[Obsolete("Yuzu Only")]
			set => SetAnimatedField(ref enabled, value);
			get => enabled;
		}

		private readonly FillStateHelper fillStateHelper;

		private LockHelper.ILock lockInstance;
		[Obsolete("For Yuzu only")]
		private bool enabled;
		
		public PreventActivityStopComponent()
		{
			// Besides FillStateInner, the helper gets a second callback that re-runs it
			// non-animated.
			fillStateHelper = new FillStateHelper(false, true, false
				, FillStateInner
				, null
				, () => FillStateInner(false)
				, null
				, null);
		}

		protected override void OnInGameOwnerChanged()
		{
			base.OnInGameOwnerChanged();

			if (Owner?.IsInGame() == true)
			{
				fillStateHelper.Start();
				return;
			}
			
			fillStateHelper.Stop();
		}

		private void FillStateInner(bool animated)
		{
			if (Enabled && Owner?.IsInGame() == true)
			{
				// The lock is taken only when none is held, so repeated refreshes while enabled
				// keep a single lock.
				if (lockInstance?.IsUsed() != true)
				{
					ActivityManager.Instance.PreventActivityStopLock.Lock(ref lockInstance);
				}
				return;
			}
			
			// When disabled or out of game, the lock is freed and the reference cleared, so the
			// next enable takes a fresh lock.
			lockInstance?.Free();
			lockInstance = null;
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();
			fillStateHelper.ModelChanged();
		}
	}
}
