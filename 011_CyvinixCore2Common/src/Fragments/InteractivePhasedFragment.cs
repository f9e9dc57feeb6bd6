/*
 * A fragment that plays animation timelines in phases by handing all phase logic to an
 * InteractivePhasedHelper built around itself. The inspector properties select the animations, the
 * continue buttons, the lockers and the skip widgets. Setup creates the helper and starts an
 * endless task that keeps re-running the helper's routine. Lifecycle callbacks pass build,
 * appearance, disappearance and in-game changes to the helper. When every sequence is done, the
 * fragment can remove itself from its activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.InteractivePhased;
using Cyvinix.Core1.Common.Utils;
using Cyvinix.Core2.Common.ActivitiesSystem;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Fragments
{
	public class InteractivePhasedFragment : Fragment, IInteractivePhasedTarget, IPropertyLocker
	{
		#region Inspector
		
		[TangerineInspect, TangerineStaticProperty]
		[TangerineTooltip("Идентификатор анимации таймлайн которой будет эдванситься пофазно\nThe identifier of the animation timeline which will be advanced in phases")]
		public string AnimationName { get; [Obsolete("Yuzu Only")] set; } = "Main";

		[TangerineInspect, TangerineStaticProperty]
		[TangerineTooltip("Идентификаторы анимаций, которые будут адванситься пофазно после основной\nпри реатаче овнера.\n\nThe identifiers of the animations, which will be advanced in phases after reattach owner.")]
		public List<string> AdditionalAnimationNames { get; private set; } = new List<string>();
		
		[TangerineInspect, TangerineStaticProperty]
		[TangerineTooltip("Кнопки, которые надо нажать, чтобы перейти на следующую фазу.\nЕсли все кнопки невидимы или выключены, то переход в следующую фазу происходит автоматически.\nЕсли все кнопки выключены (а не только невидимы), то просиходит переход в следующую фазу и\nодновременно эта фаза полностью пропускается.\nList of buttons that must be pressed to proceed to the next phase.\nIf all buttons are invisible or disabled,\nthen the transition to the next phase is carried out automatically.\nIf all buttons are turned off (and not just invisible),\nthen a transition to the next phase occurs and at the same time it is completely skipped.")]
		public string ContinueButtonsId { get; [Obsolete("Yuzu Only")] set; } = "Continue";

		[TangerineInspect, TangerineStaticProperty]
		[TangerineTooltip("См. ContinueButtonsId, это дополнительный список идентфикаторов кнопок к одному ContinueButtonsId\nSee ContinueButtonsId, this is an optional list of button ids to one ContinueButtonsId")]
		public List<string> AdditionalContinueButtonIds { get; private set; } = new List<string>();

		[YuzuMember]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Список реализаций IInteractivePhasedLocker (например, InteractivePhasedLockerConditionComponent).\nЕсли хоть один Locker из этого списка Enabled, то автопереход в следующую фазу не произойдет,\nи будет дожидаться, когда все Locker танет не Enabled.\nList of IInteractivePhasedLocker implementations\n(for example, InteractivePhasedLockerConditionComponent).\nIf at least one Locker from this list is Enabled,\nthen auto-transition to the next phase will not occur,\nand will wait until all Locker is not Enabled.")]
		public LimeReferenceHelper<IInteractivePhasedLocker> LockersReference
		{
			// The backing field is readonly, so the setter passes the incoming value to
			// SyncSetWith on the existing helper instead of replacing it.
			get => this.lockersReferenceHelper;
			set => this.lockersReferenceHelper.SyncSetWith(value);
		}

		[YuzuMember, TangerineStaticProperty, TangerineInspect]
		[Obsolete("Yuzu Only")]
		[TangerineTooltip("Список виджетов, клик по которым, вызывает пропус активной\n(анимация идет по фазе) фазы и переход в следующую.\nA list of widgets, clicking on which causes the skipping of the active\n(animation is in phase) phase and transition to the next.")]
		public LimeReferenceHelper<Widget> SkipWidgetReference 
		{
			get => this.skipWidgetReferenceHelper;
			set => this.skipWidgetReferenceHelper.SyncSetWith(value);
		}
		
		[TangerineInspect, TangerineStaticProperty]
		[YuzuMember]
		[TangerineTooltip("Будет ли этот фрагмент автоматически удален из Activity, когда все фазы доиграются\nWill this fragment be automatically removed from the Activity when all phases are finished")]
		public bool RemovesOnDone { get; [Obsolete("Yuzu Only")] set; } = true;

		#endregion
		
		/// <summary>
		/// Null until Setup runs. Any member that forwards to it, including the event accessors
		/// below, throws if it is used earlier.
		/// </summary>
		protected InteractivePhasedHelper<InteractivePhasedFragment> PhasedHelper { get; private set; } = null!;
		
		private readonly LimeReferenceHelper<IInteractivePhasedLocker> lockersReferenceHelper;
		private readonly LimeReferenceHelper<Widget> skipWidgetReferenceHelper;

		[Obsolete("For Yuzu only")]
		public InteractivePhasedFragment()
		{
			// The lockers reference has no name and is resolved from the owner path. The skip
			// reference looks for "Skip" by relative path.
			this.lockersReferenceHelper = new LimeReferenceHelper<IInteractivePhasedLocker>(this, null, ReferenceTargetPathTypeEnum.Owner, false, true);
			this.skipWidgetReferenceHelper = new LimeReferenceHelper<Widget>(this, "Skip", ReferenceTargetPathTypeEnum.Relative, false, false, string.Empty);
		}

		/// <summary>
		/// Chains to the parameterless constructor so both reference helpers exist before Setup
		/// creates the phased helper.
		/// </summary>
		public InteractivePhasedFragment(int fragmentLayer) : this()
		{
			Setup(fragmentLayer);
		}

		protected override void Setup(int fragmentLayer)
		{
			base.Setup(fragmentLayer);
			PhasedHelper = new InteractivePhasedHelper<InteractivePhasedFragment>(this);
			// The task is added once per Setup and runs for as long as the fragment's Tasks keep
			// it.
			Tasks.Add(OnTask);
		}

		/// <summary>
		/// Loops forever, running the helper's routine to its end each time. The extra yield of
		/// null separates one run from the next.
		/// </summary>
		private IEnumerator<object> OnTask()
		{
			while (true)
			{
				yield return PhasedHelper.OnTask();
				yield return null;
			}
		}

		/// <summary>
		/// Subscribers are stored on the helper, not on the fragment, so they only work after
		/// Setup.
		/// </summary>
		public event Func<string, float, IEnumerator<object>> ProgressChangedFloat
		{
			add => PhasedHelper.ProgressChangedFloat += value;
			remove => PhasedHelper.ProgressChangedFloat -= value;
		}
		
		public event Func<string, int, IEnumerator<object>> ProgressChangedInt
		{
			add => PhasedHelper.ProgressChangedInt += value;
			remove => PhasedHelper.ProgressChangedInt -= value;
		}
			
		public void Subscribe(Action onDoneChanged)
		{
			PhasedHelper.Subscribe(onDoneChanged);
		}

		public void Unsubscribe(Action onDoneChanged)
		{
			PhasedHelper.Unsubscribe(onDoneChanged);
		}

		protected override void OnBuilt()
		{
			base.OnBuilt();
			PhasedHelper.OnBuilt();
		}

		protected override void OnAppeared()
		{
			base.OnAppeared();
			// The helper starts before OnPhasesChanged is subscribed, so changes raised inside
			// Start do not reach this fragment.
			PhasedHelper.Start();
			PhasedHelper.Subscribe(OnPhasesChanged);
		}

		protected override void OnDisappeared()
		{
			base.OnDisappeared();
			// Next(false) is called before unsubscribing, so a phase change it raises can still
			// trigger OnPhasesChanged.
			PhasedHelper.Next(false);
			PhasedHelper.Unsubscribe(OnPhasesChanged);
		}

		protected override void OnInGameChanged()
		{
			base.OnInGameChanged();
			PhasedHelper.OnInGameOwnerChanged();
		}

		private void OnPhasesChanged()
		{
			// Removal needs both conditions. With RemovesOnDone false, a finished fragment stays
			// in its activity.
			if (PhasedHelper.IsAllSequencesDone && RemovesOnDone)
				RemoveFromActivity();
		}

		bool IPropertyLocker.IsPropertyLocked(string propertyName, bool isExternal)
		{
			// Only external edits are checked. Internal changes and any other property name are
			// never locked.
			if (isExternal)
			{
				switch(propertyName)
				{
					case nameof(AnimationName):
					case nameof(AdditionalAnimationNames):
					case nameof(ContinueButtonsId):
					case nameof(AdditionalContinueButtonIds):
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// The fragment itself is the owner node that the helper works with.
		/// </summary>
		Lime.Node IInteractivePhasedTarget.GetOwner() => this;

		public bool IsCurrentSequenceDone => PhasedHelper.IsCurrentSequenceDone;
	}
}
