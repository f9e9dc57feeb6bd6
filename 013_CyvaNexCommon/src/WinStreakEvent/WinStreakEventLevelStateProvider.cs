/*
 * A state provider whose state name is the win-streak event level written as a string, so
 * animations can be chosen per level. IsForView chooses whether the level read from the manager
 * has the common view transition applied. The subscription attaches onChanged to the manager's
 * Changed event on start and unsubscribes the holder on stop. Each evaluation reads the level
 * again.
 */
using System;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.WinStreakEvent
{
	[TangerineTooltip("Вызывает нужную анимацию в зависимости от LevelType\n" +
		              "\nProvide the desired animation depending on the LevelType")]
	public class WinStreakEventLevelStateProvider : IStateProvider
	{
		/// <summary>
		/// Defaults to true: without serialized data the provider uses the view-transitioned level.
		/// </summary>
		bool isForView = true;

		[Yuzu.YuzuMember]
		[TangerineTooltip("Для того чтоб задать, где будет использоваться провайдер,\n" +
		                  "т.е. применяется ли common transition или нет к уровню.\n" +
		                  "In order to specify where the provider will be used,\n" +
		                  "i.e. whether a common transition is applied or not to the level.")]
		public bool IsForView
		{
			get { return isForView; }
			[Obsolete("Yuzu Only")]
			set { isForView = value; }
		}

		[TangerineInspect]
		[TangerineReadOnly]
		[TangerineStaticProperty]
		public string AvailableStates
		{
			// Fixed text shown read-only in the editor, stating that the states are level numbers
			// from 0 upward rather than a named list.
			get { return "0..n"; }
		}

		public void Subscribe(out IResultSubscription<string> subscription, System.Action onChanged, IContextSeeker contextSeeker)
		{
			new DelegatableNaiveResultSubscription<string>(out subscription, holder =>
				{
					WinStreakEventManager.Instance.Changed.Subscribe(
						ref holder.Subscription, null, onChanged);
				},

				() =>
				{
					WinStreakEventManager.Item item = WinStreakEventManager.Instance.GetItem(IsForView);
					// The "G" format gives plain digits, for example level 3 gives state "3", so
					// animation states must be named by level number.
					return item.Level.ToString("G");
				}, holder => { holder.Subscription.Unsubscribe(); }).Start();
		}
	}
}
