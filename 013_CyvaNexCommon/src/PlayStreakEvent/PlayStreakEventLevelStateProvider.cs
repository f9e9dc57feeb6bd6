using System;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Utils;
using Lime;
using Yuzu;

namespace CyvaNex.Common.PlayStreakEvent
{
	/// <summary>
	/// Вызывает нужную анимацию в зависимости от LevelType
	///
	/// Provide the desired animation depending on the LevelType
	/// </summary>
	[TangerineTooltip("Вызывает нужную анимацию в зависимости от LevelType\n\nProvide the desired animation depending on the LevelType")]
	public class PlayStreakEventLevelStateProvider: IStateProvider
	{
		public void Subscribe(out IResultSubscription<string> subscription, Action onChanged, IContextSeeker contextSeeker)
		{
			// The current state is re-read whenever PlayStreakEventManager raises Changed, and the
			// subscription is released through the last delegate.
			new DelegatableNaiveResultSubscription<string>(
				out subscription,
				holder => PlayStreakEventManager.Instance.Changed.Subscribe(ref holder.Subscription, null, onChanged),
				() => PlayStreakEventManager.Instance.GetItem(IsForView).Level.ToString("G"),
				holder => holder.Subscription.Unsubscribe()
			).Start();
		}

		/// <summary>
		/// Для того чтоб задать, где будет использоваться провайдер. Также его можно будет поменять через код.
		///
		/// In order to set where the provider will be used. It can also be changed through the code.
		/// </summary>
		[YuzuMember]
		[TangerineTooltip("Для того чтоб задать, где будет использоваться провайдер. Также его можно будет поменять через код.\n\nIn order to " +
		                  "set where the provider will be used. It can also be changed through the code.")]
		public bool IsForView { get; [Obsolete("Yuzu Only")] set; } = true;

		/// <summary>
		/// Shown read-only in the inspector to document the state names this provider can return.
		/// </summary>
		[TangerineInspect, TangerineReadOnly, TangerineStaticProperty]
		public string AvailableStates => "0..n";
	}
}
