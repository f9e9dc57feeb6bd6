/*
 * Shows a number in a SimpleText after adding values from up to three transitional-number channels
 * and scaling by ApplianceRatio, and can also feed its own number into such channels. Each of
 * three InnerTransition slots has a transition id and a TransitionType. An Apply slot subscribes
 * to a TransitionalNumberManager channel whose value is added to NumberActual. The other types
 * open a transition that provides NumberActual times the slot's ratio as an increment, decrement
 * or multiplier. A second FillStateHelper drives the slots: property setters, owner changes and
 * every base fill mark it changed, and its callback FillTransitionalState either cleans all slots
 * or refreshes them. Channel updates are routed to the base FillStateHelper through
 * ModelChangedForSubscription.
 */
using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common;
using Cyvinix.Core1.Common.Components;
using Cyvinix.Core1.Common.CyvinixLifeCycle;
using Cyvinix.Core1.Common.Extensions;
using Cyvinix.Core1.Common.Store;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.TransitionalView
{
    [TangerineRegisterComponent]
    [TangerineAllowedParentTypes(typeof(SimpleText))]
    [TangerineMenuPath("Value Acceptors/")]
    [TangerineTooltip(
@"[Art]
Транслирует полученное число в текстовый виджет с учетом шаблона.

Translates the received number into a text widget, taking into account the template.")]
    public sealed class TransitionalNumberToTextComponent : NumberToTextComponentBase<TransitionalNumberToTextComponent>
    {
        public enum TransitionType
        {
            /// <summary>
            /// Slot inactive: switching to None releases any existing subscription or transition
            /// and creates nothing.
            /// </summary>
            None,
            Apply,
            ProvideAsInc,
            ProvideAsDec,
            ProvideAsMultiply
        }

        /// <summary>
        /// Holds one slot's live link to TransitionalNumberManager; at most one of subscription and
        /// transition is non-null, chosen by the applied type.
        /// </summary>
        private class InnerTransition
        {
            private readonly FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper;
            private readonly TransitionalNumberToTextComponent component;

            /// <summary>
            /// The id and type currently applied; comparing them with the requested pair decides
            /// whether the link must be rebuilt.
            /// </summary>
            private string appliedTransitionId;
            private TransitionType? appliedType;

            private TransitionalNumberManager.ITransition transition;

            private TransitionalNumberManager.ISubscription subscription;

            public InnerTransition(TransitionalNumberToTextComponent component, FillStateHelper<FillStateHelperPredefinedEnums.HierarchyIndependentComponent> fillStateHelper)
            {
                this.component = component;
                this.fillStateHelper = fillStateHelper;
            }

            public void FillState(string transitionId, TransitionType type, float transitionRatio, double numberActual)
            {
                // The link is rebuilt only when the id or type changes, so a ProvideAs transition
                // stays alive across value updates; a changed ratio or number just rewrites Value
                // below.
                if (appliedTransitionId != transitionId || appliedType != type)
                {
                    // Old links are disposed before new ones are made, so a slot never holds two
                    // registrations at once.
                    subscription?.Dispose();
                    subscription = null;

                    transition?.Dispose();
                    transition = null;

                    appliedType = type;
                    appliedTransitionId = transitionId;

                    switch (type)
                    {
                        case TransitionType.Apply:
                            {
                                // Channel changes notify the base component's helper, so the
                                // displayed value can follow them.
                                subscription = TransitionalNumberManager.Instance.Subscribe(transitionId, fillStateHelper.ModelChangedForSubscription);
                                break;
                            }
                        case TransitionType.ProvideAsInc:
                        case TransitionType.ProvideAsDec:
                        case TransitionType.ProvideAsMultiply:
                            {
                                transition = TransitionalNumberManager.Instance.BeginTransition(transitionId, component);
                                break;
                            }
                    }
                }
                // Only ProvideAs slots reach here; Apply and None slots hold no transition.
                if (transition != null)
                {
                    // Example: numberActual 20 and ratio 0.5 give 10, provided as 10 for Inc, -10
                    // for Dec and 10 as a multiplier.
                    var number = numberActual * transitionRatio;
                    switch (type)
                    {
                        case TransitionType.ProvideAsInc:
                            {
                                transition.Behavior = TransitionalNumberManager.TransitionValueBehaviour.Summarize;
                                // Cast to float, so large or very precise doubles lose precision
                                // here.
                                transition.Value = (float)number;
                                break;
                            }
                        case TransitionType.ProvideAsDec:
                            {
                                transition.Behavior = TransitionalNumberManager.TransitionValueBehaviour.Summarize;
                                transition.Value = (float)-number;
                                break;
                            }
                        case TransitionType.ProvideAsMultiply:
                            {
                                transition.Behavior = TransitionalNumberManager.TransitionValueBehaviour.Multiply;
                                transition.Value = (float)number;
                                break;
                            }
                    }
                }
            }

            /// <summary>
            /// Resetting the applied id and type forces the next FillState to build fresh links
            /// even when the settings are unchanged.
            /// </summary>
            public void Clean()
            {
                appliedType = null;
                appliedTransitionId = null;

                transition?.Dispose();
                transition = null;

                subscription?.Dispose();
                subscription = null;
            }

            public void ProcessNumberActual(ref double number)
            {
                // Only Apply slots hold a subscription, so only they change the number; because
                // the values are added, slot order does not matter.
                if (subscription != null)
                {
                    number += subscription.Value;
                }
            }
        }

        private readonly InnerTransition transition1;
        private readonly InnerTransition transition2;
        private readonly InnerTransition transition3;

        /// <summary>
        /// Separate from the base FillStateHelper handed to the slots: this one refreshes the
        /// transitions, while the base one is notified of channel values.
        /// </summary>
        private readonly FillStateHelper fillTransitionalStateHelper;

        private TransitionType type1;
        private TransitionType type2;
        private TransitionType type3;

        /// <summary>
        /// Scales only the displayed value in CalculateText; provided transition values use the
        /// unscaled number.
        /// </summary>
        private float applianceRatio = 1;

        private string transitionId1 = "";
        /// <summary>
        /// The default ratio of 1 provides the full number.
        /// </summary>
        private float transitionRatio1 = 1;

        private string transitionId2 = "";
        private float transitionRatio2 = 1;

        private string transitionId3 = "";
        private float transitionRatio3 = 1;

        public TransitionalNumberToTextComponent()
        {
            fillTransitionalStateHelper = new FillStateHelper(false, true, false, FillTransitionalState);
            // All three slots share the base helper, so a change in any slot's channel notifies
            // the same model.
            transition1 = new InnerTransition(this, FillStateHelper);
            transition2 = new InnerTransition(this, FillStateHelper);
            transition3 = new InnerTransition(this, FillStateHelper);
        }

        public override string ToString() => $"TransitionalNumberToTextComponent in {Owner}";

        protected override void OnBuilt()
        {
            base.OnBuilt();
            // The helper starts on build rather than on owner change; the in-game check is done in
            // FillTransitionalState instead.
            fillTransitionalStateHelper.Start();
        }

        protected override void OnInGameOwnerChanged()
        {
            base.OnInGameOwnerChanged();
            // Entering or leaving the game takes effect in the next FillTransitionalState, which
            // cleans or rebuilds the slots.
            fillTransitionalStateHelper.ModelChanged();
        }

        private void FillTransitionalState(bool animated)
        {
            // Out of game every slot releases its link, so no channel keeps a subscription or
            // provided value from an inactive owner.
            if (Owner == null || !Owner.IsInGame())
            {
                transition1.Clean();
                transition2.Clean();
                transition3.Clean();
            }
            else
            {
                double numberActual = NumberActual;
                // Provided values include what the Apply slots received. Example: NumberActual 10,
                // slot 1 Apply receiving 5, and slot 2 ProvideAsDec with ratio 0.5; slot 2
                // provides -(15 × 0.5) = -7.5.
                ProcessNumberActual(ref numberActual);

                transition1.FillState(transitionId1, type1, transitionRatio1, numberActual);
                transition2.FillState(transitionId2, type2, transitionRatio2, numberActual);
                transition3.FillState(transitionId3, type3, transitionRatio3, numberActual);
            }
        }

        #region Yuzu

        [YuzuMember]
        public float ApplianceRatio
        {
            get => applianceRatio;
            [Obsolete("Yuzu Only")]
            set
            {
                // The result of SetAnimatedField gates the notification, so writing the same value
                // again causes no refill.
                if (SetAnimatedField(ref applianceRatio, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 1")]
        public string TransitionId
        {
            get => transitionId1;
            [Obsolete("Yuzu Only")]
            set
            {
                // A new id makes the slot drop its old link and open a new one on the next fill.
                if (SetAnimatedField(ref transitionId1, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 1")]
        public float TransitionRatio
        {
            get => transitionRatio1;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref transitionRatio1, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 1")]
        [TangerineTooltip(@"Как транзакция будет применена к овнеру:
Apply - применяется, т.е. не сам не является источником транзакции;
ProvideAsInc - владеемое число является источником транзакции,
причем увеличивает того, кто делает Apply;
ProvideAsDec - владеемое число является источником транзакции,
причем уменьшает того, кто делает Apply;
ProvideAsMultiply - владеемое число является источником транзакции,
причем работает как множитель, т.е. берется сумма всех AsMultiply,
делится на их количество, и это полученное значение умножает сумму
от AsInc и AsDec.
How the transaction will be applied to the owner:
Apply - applies, i.e. not itself is not the source of the transaction;
ProvideAsInc - the owned number is the source of the transaction,
and it increases the one who makes the Apply;
ProvideAsDec - the owned number is the source of the transaction,
and decreases who makes the Apply;
ProvideAsMultiply - the owned number is the source of the transaction,
and it works as a multiplier, i.e. the sum of all AsMultiply is taken,
divided by their number, and this resulting value multiplies the sum
of AsInc and AsDec.")]
        public TransitionType Type
        {
            get => type1;
            [Obsolete("Yuzu Only")]
            set
            {
                // A type change likewise rebuilds the slot; setting None releases it.
                if (SetAnimatedField(ref type1, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 2")]
        public string TransitionId2
        {
            get => transitionId2;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref transitionId2, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 2")]
        public float TransitionRatio2
        {
            get => transitionRatio2;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref transitionRatio2, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 2")]
        public TransitionType Type2
        {
            get => type2;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref type2, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 3")]
        public string TransitionId3
        {
            get => transitionId3;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref transitionId3, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 3")]
        public float TransitionRatio3
        {
            get => transitionRatio3;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref transitionRatio3, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        [YuzuMember]
        [TangerineGroup("Transition Group 3")]
        public TransitionType Type3
        {
            get => type3;
            [Obsolete("Yuzu Only")]
            set
            {
                if (SetAnimatedField(ref type3, value))
                {
                    OnTransitionalPropertyChanged();
                }
            }
        }

        #endregion Yuzu

        protected override string CalculateText()
        {
            double number = NumberActual;
            // Apply channel values are added before the ratio is applied, so the ratio scales them
            // too. Example: NumberActual 10, a channel value of 2.5 and ApplianceRatio 2 give 25.
            ProcessNumberActual(ref number);
            double value = number * applianceRatio;

            // A NumberPattern takes precedence over Precision and LocalizedPattern and is
            // formatted with defaultNumberCulture.
            if (!string.IsNullOrEmpty(NumberPattern))
            {
                return value.ToString(NumberPattern, defaultNumberCulture);
            }

            // Precision -1 means no fixed decimals. Otherwise Precision 1, for example, turns 25
            // into "25.0" under the current culture before it is inserted into LocalizedPattern.
            if (Precision != -1)
            {
                return string.Format(LocalizedPattern, value.ToString(string.Format("F{0}", Precision)));
            }

            // The raw double is passed to string.Format, so the format item inside
            // LocalizedPattern decides how it looks.
            return string.Format(LocalizedPattern, value);
        }

        protected override void FillStateInner(bool animated)
        {
            base.FillStateInner(animated);

            // Every base refill also refreshes the transitions, so provided values track changes
            // to NumberActual.
            OnTransitionalPropertyChanged();
        }

        private void ProcessNumberActual(ref double number)
        {
            transition1.ProcessNumberActual(ref number);
            transition2.ProcessNumberActual(ref number);
            transition3.ProcessNumberActual(ref number);
        }

        private void OnTransitionalPropertyChanged()
        {
            fillTransitionalStateHelper.ModelChanged();
        }
    }
}
