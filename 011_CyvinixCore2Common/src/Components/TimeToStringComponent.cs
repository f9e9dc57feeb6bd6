/*
 * Formats a TimeSpan into the owning IText and links it to TransitionalNumberManager, so a shown
 * time can be shifted by a shared value or can feed one. Two fill helpers cooperate:
 * FillStateHelper rebuilds the text when Time or animated fields change, and every rebuild marks
 * fillTransitionalStateHelper changed, which re-checks the subscription or transition. Apply mode
 * adds the subscribed value before display, while the provide modes push Time in seconds, scaled
 * by TransitionRatio and signed by direction. Subclasses supply the template through GetTemplate.
 */
using System;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core2.Common.TransitionalView;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// Нужен для вывода времени в секундах.<br/>
	/// It is needed to display time in seconds.
	/// </summary>
	[TangerineRegisterComponent]
	[TangerineMenuPath("Value Acceptors/")]
	[TangerineTooltip("Нужен для вывода времени в секундах.\n\n" +
                      "It is needed to display time in seconds.")]
    public class TimeToStringComponent : CyvinixComponent<TimeToStringComponent>, INumberAcceptor, IReferencableComponent
    {
	    /// <summary>
	    /// None leaves the component unlinked, Apply reads a shared value, and the two Provide
	    /// modes write Time into a transition, with ProvideAsDec negating it.
	    /// </summary>
	    public enum TransitionType
	    {
		    None = 0,
		    Apply = 1,
		    ProvideAsInc = 2,
		    ProvideAsDec = 3
	    }

		/// <summary>
		/// Scales only the displayed time; the value pushed to a transition uses TransitionRatio
		/// instead.
		/// </summary>
		private float applianceRatio = 1f;
		private string transitionId = "";
		private float transitionRatio = 1f;
		private TransitionType type;
		private TimeSpan time = TimeSpan.Zero;
		private string appliedTransitionId;
		private string id;

	    /// <summary>
	    /// Holds the type and id actually in effect. Comparing them with the serialized ones shows
	    /// when the link must be rebuilt, and both are reset to null when the owner leaves the
	    /// accepted topmost widget.
	    /// </summary>
	    private TransitionType? appliedType;

		private TransitionalNumberManager.ISubscription subscription;
		private TransitionalNumberManager.ITransition transition;

		private FillStateHelper fillTransitionalStateHelper;
		protected readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> FillStateHelper;

        public TimeToStringComponent()
        {
            FillStateHelper = new FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent>(
            true, false, FillStateInner);

            CtorPartial();
        }

        protected override void OnBuilt()
        {
            base.OnBuilt();

            FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnBuilt);

            OnBuiltPartial();
        }

        /// <summary>
        /// The owner's place in the hierarchy may have changed, so the link is checked again
        /// against the manager's accepted topmost parent.
        /// </summary>
        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();

            fillTransitionalStateHelper.ModelChanged();
        }

		protected override void OnOwnerChanged(Node oldOwner)
		{
            base.OnOwnerChanged(oldOwner);

            if (Owner != null)
            {
                FillStateHelper.Start(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
                return;
            }

            FillStateHelper.Stop(FillStateHelperPredefinedEnums.HierarchyIndependentComponent.OnOwnerChanged);
        }

        protected override void OnAnimated()
        {
            base.OnAnimated();

            FillStateHelper.ModelChanged();
        }

		private void FillStateInner(bool animated)
		{
			if (Owner is IText owner)
			{
				var t = time;
				// In Apply mode the subscribed value is added as seconds, so 90 s with a
				// subscribed 30 shows 120 s.
				ProcessTime(ref t);

				// The time is scaled by ApplianceRatio and rounded to whole milliseconds; for
				// example, 10 s at ratio 0.25 gives 2.5 s, and 1.0004 s at ratio 1 becomes 1 s.
				t = new TimeSpan(((long) Math.Round((double) t.Ticks * applianceRatio / TimeSpan.TicksPerMillisecond)) *
				                 TimeSpan.TicksPerMillisecond);
				// {0}-{3} are the day, hour, minute and second components, and {4}-{7} are the
				// fractional totals.
				owner.Text = string.Format(GetTemplate(t).Localize(), t.Days, t.Hours, t.Minutes, t.Seconds,
					t.TotalDays, t.TotalHours, t.TotalMinutes, t.TotalSeconds);
			}

			// This runs even without an IText owner, so transitions still receive updated Time
			// values.
			OnTransitionalPropertyChanged();
		}

		protected virtual string GetTemplate(TimeSpan timeSpan) => string.Empty;

		private void CtorPartial()
		{
		    fillTransitionalStateHelper =
		        new FillStateHelper(false, true, false, FillTransitionalState);
		}

		private void OnBuiltPartial() => fillTransitionalStateHelper.Start();

		private void FillTransitionalState(bool animated)
		{
			// Outside the accepted topmost widget, any link is released and the applied state is
			// cleared, so returning later re-creates the link.
			if (Owner == null || Owner.AsWidget.FindTopmostParentWidget() != TransitionalNumberManager.Instance.AcceptableTopmostParent)
			{
				subscription?.Dispose();
				subscription = null;

				transition?.Dispose();
				transition = null;

				appliedType = null;
				appliedTransitionId = null;
			}
			else if (appliedTransitionId != transitionId || appliedType != type)
			{
				// The type or id changed, so the old link is dropped before one is made for the
				// new settings; None creates nothing.
				subscription?.Dispose();
				subscription = null;

				transition?.Dispose();
				transition = null;

				appliedType = type;
				appliedTransitionId = transitionId;

				switch(type)
				{
					case TransitionType.Apply:
						subscription =
							TransitionalNumberManager.Instance.Subscribe(transitionId, FillStateHelper.ModelChangedForSubscription);
						break;
					case TransitionType.ProvideAsInc:
					case TransitionType.ProvideAsDec:
						transition = TransitionalNumberManager.Instance.BeginTransition(transitionId, this);
						break;
				}
			}

			// The value is pushed on every transitional fill, not only on relinking, so Time
			// changes reach the transition; for example, 60 s at ratio 0.5 in ProvideAsDec sends
			// -30.
			if (transition != null)
			{
				var t = Time.TotalSeconds * TransitionRatio;
				transition.Value = (float) (appliedType == TransitionType.ProvideAsDec ? -t : t);
			}
		}

		private void ProcessTime(ref TimeSpan number)
		{
			if (subscription != null)
			{
				// The subscribed value is treated as seconds and converted to ticks before it is
				// added.
				number = new TimeSpan((long) (number.Ticks + subscription.Value * TimeSpan.TicksPerSecond));
			}
		}

		private void OnTransitionalPropertyChanged() => fillTransitionalStateHelper.ModelChanged();

		public override string ToString() => "TimeToStringComponent in " + Owner;

		[YuzuMember, TangerineStaticProperty]
		public string Id
		{
			get => id;
			[Obsolete("Yuzu Only")] set => id = value;
		}

        [YuzuMember]
	    public float ApplianceRatio
	    {
		    get => applianceRatio;
		    [Obsolete("Yuzu Only")] set
		    {
			    if (SetAnimatedField(ref applianceRatio, value))
			    {
					OnTransitionalPropertyChanged();
			    }
		    }
	    }

	    [YuzuMember]
		public string TransitionId
		{
			get => transitionId;
			[Obsolete("Yuzu Only")] set
			{
				if (SetAnimatedField(ref transitionId, value))
				{
					OnTransitionalPropertyChanged();
				}
			}
		}

	    [YuzuMember]
	    public float TransitionRatio
	    {
		    get => transitionRatio;
		    [Obsolete("Yuzu Only")] set
		    {
				if (SetAnimatedField(ref transitionRatio, value))
				{
					OnTransitionalPropertyChanged();
				}
			}
	    }

	    [YuzuMember]
	    public TransitionType Type
	    {
		    get => type;
		    [Obsolete("Yuzu Only")] set
		    {
				if (SetAnimatedField(ref type, value))
				{
					OnTransitionalPropertyChanged();
				}
		    }
	    }

		public TimeSpan Time { get => time;
	        set => FillStateHelper.SetField(ref time, value); }

	    /// <summary>
	    /// The provider supplies seconds, so 90.5 becomes 1 min 30.5 s.
	    /// </summary>
	    double INumberAcceptor.Number { set => Time = TimeSpan.FromSeconds(value); }
    }
}
