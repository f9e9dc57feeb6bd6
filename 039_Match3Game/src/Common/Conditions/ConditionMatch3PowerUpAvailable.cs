/*
 * Reports whether a named power-up can be used: it must be the free power-up or have a positive
 * count in PowerUps, and the host controller must have a button for it. The answer is computed
 * once inside Subscribe, and the check returns that captured value.
 */
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.Utils;
using Lime;
using System;
using Yuzu;

namespace Match3.Game.Common.Conditions
{
	[TangerineTooltip("Нужен для определения, доступен ли повер ап." +
		"\n" +
		"\nNeeded to determine if the power up is available.")]
	[TangerineMenuPath("Match3/")]
	public class ConditionMatch3PowerUpAvailable : AvailabilityConditionBase
	{
		private string powerUp;

		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker? contextSeeker = null)
		{
			// Stays false when no host controller context is found.
			var result = false;
			var match3HostController = contextSeeker?.FindContext<Match3HostController>();
			if (match3HostController != null)
			{
				// Enum.Parse throws if PowerUp does not name a PowerUpType member.
				var powerUpType = (PowerUpType)Enum.Parse(typeof(PowerUpType), this.PowerUp);
				result = (match3HostController.powerUpsController.FreePowerUp == powerUpType ||
				PowerUps.GetCount(powerUpType) > 0) &&
				match3HostController.FindButtonForPowerUp(powerUpType) != null;
			}

			new DelegatableNaiveConditionSubscription(
				out subscription,
				onSubscribe: _ => onChanged(),
				onCheck: (out TimeSpan? time, out int? increment) =>
				{
					increment = null;
					time = null;
					return result;
				}
			).Start();
		}

		[YuzuMember]
		[TangerineStaticProperty]
		public string PowerUp
		{
			get => powerUp;
			[Obsolete("Yuzu Only")]
			set => powerUp = value;
		}
	}
}
