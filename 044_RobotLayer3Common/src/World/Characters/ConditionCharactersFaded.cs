/*
 * Reports whether CharacterManager has fading characters as an availability condition,
 * re-evaluated whenever characters fade.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;

namespace Robot.Layer3.Common.World.Characters
{
    /// <summary>
    /// Available if there are fading characters
    /// </summary>
    [TangerineMenuPath("Robot/")]
    [TangerineTooltip(
        "[Art]\n" +
        "Нужен для проверки, есть ли исчезающие персонажи в мире.\n\n" +
        "It is needed to check if there are disappearing characters in the world."
        )]
    public class ConditionCharactersFaded :
        AvailabilityConditionBase
    {
        // (Condition)
        public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
        {
            // The same onChanged delegate is registered on start and removed on stop, so
            // subscription and unsubscription stay paired.
            new DelegatableNaiveConditionSubscription(
                out subscription,
                _ => { CharacterManager.Instance.SubscribeOnFadeCharacters(onChanged); },
                delegate (out TimeSpan? leftTime, out int? increment)
                {
                    increment = null;
                    leftTime = null;
                    // No countdown or increment is reported; availability is simply the result of
                    // IsFaded.
                    return CharacterManager.Instance.IsFaded();
                },
                _ => { CharacterManager.Instance.UnsubscribeOnFadeCharacters(onChanged); }).Start();
        }
    }
}
