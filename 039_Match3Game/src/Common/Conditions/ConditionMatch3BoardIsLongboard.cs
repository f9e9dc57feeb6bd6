/*
 * Passes when the PlayBoard found in context has IsLongboard set. The flag is read once at
 * Subscribe and onChanged fires on subscribe. Each check returns that stored value.
 */
namespace Match3.Game.Common.Conditions
{
	using Cyvinix.Core1.Common.Conditions;
	using Cyvinix.Core1.Common.Utils;
	using Lime;
	using Match3.Game.Common;
	using System;
	using System.Diagnostics.CodeAnalysis;
	using System.Runtime.CompilerServices;

	[TangerineMenuPath("Match3/Board/")]
	[TangerineTooltip("Нужен для определения, является ли доска мультибордой.\n\n" +
		"It is needed to determine if board is longboard.")]
	public class ConditionMatch3BoardIsLongboard : AvailabilityConditionBase
	{
		public override void Subscribe(out IConditionSubscription subscription, Action onChanged, IContextSeeker contextSeeker = null)
		{
			// Comparing with true makes a missing seeker or board count as false.
			bool result = contextSeeker?.FindContext<PlayBoard>()?.IsLongboard == true;

			new DelegatableNaiveConditionSubscription(
					out subscription,
					onSubscribe: _ => onChanged(),
					onCheck: delegate (out TimeSpan? time, out int? increment)
					{
						increment = null;
						time = null;

						return result;
					})
				.Start();
		}
	}
}
