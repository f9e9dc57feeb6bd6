/*
 * While the component is enabled and its owner widget is in game, it keeps the activity system in
 * a transition. Local mode begins an ActivityManager transition whose source gets this widget, a
 * delegate reporting whether Enabled and in-game still hold, and a callback. Global mode takes the
 * activity's global transition lock. The fill helper starts and stops with the owner's in-game
 * state and re-runs on animated changes to Enabled or Spreading. When the conditions fail, only
 * the global lock is freed here.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using static Cyvinix.Core2.Common.ActivitiesSystem.Fragment;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Нужен для того чтоб сказать системе что идет транзакция.<br/>
	/// It is needed to tell the system that a transaction is in progress.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Input/")]
    [TangerineTooltip("Нужен для того чтоб сказать системе что идет транзакция.\n\n" +
                      "It is needed to tell the system that a transaction is in progress.")]
    public class TransitionInitiatorComponent : CyvinixComponent<TransitionInitiatorComponent>
    {
		public enum SpreadingType { Local = 0, Global = 1 }

		private readonly FillStateHelper fillStateHelper;

		private Transition? activeTransition;

		private LockHelper.ILock? globalLock;

		[Obsolete("For Yuzu only")]
		private bool enabled;

        [Obsolete("For Yuzu only")]
        private SpreadingType spreading;

		public TransitionInitiatorComponent()
		{
			fillStateHelper = new FillStateHelper(false, true, true, FillStateInner);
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
			if (Owner?.AsWidget is Widget owner && Enabled && owner.IsInGame())
			{
				switch (Spreading)
				{
					case SpreadingType.Local:
						// A new transition begins only when none is held or the held one has
						// finished, so repeated fills do not stack transitions.
						if (activeTransition == null || activeTransition.IsFinished())
						{
							activeTransition = ActivityManager.Instance.BeginTransition(
								new ActivityManager.DelegatableTransitionSource(owner, () => Enabled && Owner?.IsInGame() == true,
									(source, transition) =>
									{
										// The identity check keeps a callback for an older
										// transition from clearing a newer one.
										if (transition == activeTransition)
										{
											activeTransition = null;
										}
									}));
						}
						break;

					case SpreadingType.Global:
						// Lock receives the field by reference, and the null check keeps a second
						// lock from being taken while one is held.
						if (globalLock == null)
						{
							ActivityManager.Instance.GetActivity().GlobalTransitionLock.Lock(ref globalLock);
						}
						break;
				}
			}
			else
			{
				switch (Spreading)
				{
					// Every spreading value reaches this default, so switching from Global to
					// Local while the lock is held still frees it.
					default:
						globalLock?.Free();
						globalLock = null;
						break;
				}
			}
		}

		protected override void OnAnimated()
		{
			base.OnAnimated();

			fillStateHelper.ModelChanged();
		}

		[YuzuMember]
		public bool Enabled
		{
			get => enabled;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref enabled, value);
		}

        [YuzuMember]
		public SpreadingType Spreading
		{
			get => spreading;
			[Obsolete("Yuzu Only")] set => SetAnimatedField(ref spreading, value);
		}
	}
}
