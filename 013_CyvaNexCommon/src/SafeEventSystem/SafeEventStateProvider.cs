using Lime; 
using Yuzu; 
using Cyvinix.Core1.Common.Conditions; 
using Cyvinix.Core1.Common.Utils; 
using Cyvinix.Core1.Common.States;
using Cyvinix.Core1.Common.Extensions;
using System; 

namespace CyvaNex.Common.SafeEventSystem
{
#if ALRAVIO_EDITOR
	[TangerineTooltip(
		"Нужен для проксирования состояния предмета в SafeEvent.\n\n" +
		"Needed to proxy the state of an item in SafeEvent."
	)]
#endif
    public class SafeEventStateProvider : IStateProvider
    {
        public void Subscribe(
			out IResultSubscription<string> subscription,
			Action onChanged,
			IContextSeeker contextSeeker
		)
        {
            new DelegatableNaiveResultSubscription<string>
			(
                out subscription,
                holder =>
				{
                    SafeEventManager.Instance?.Changed.Subscribe(
						ref holder.Subscription, null, onChanged );
				},
                () => SafeEventManager.Instance?.GetItem(!UseRealValue)?.State.ToString()
                    ?? "Missing",
                holder =>
				{
                    holder.Subscription?.Unsubscribe();
                }
            ).Start();
        }

		[TangerineStaticProperty]
        [TangerineReadOnly]
        [TangerineInspect]
        public string AvailableStates => EnumExtensions.EnumToJoinString<SafeEventManager.SafeEventState>( ", " ) + ", Missing";
		
		

        private bool useRealValue = false;
		[TangerineStaticProperty]
		[TangerineTooltip(
			"Если true, то будет использоваться реальное состояние,\n" +
			"без учета каких-либо транзитных переходов значений\n\n" +
			"If true, then the real state will be used,\n" +
			"without taking into account any transitory transitions of values"
		)]
		[YuzuMember]
		public bool UseRealValue
		{
			get => useRealValue;
			[Obsolete("Yuzu Only")]
			set => useRealValue = value;
		}
    }
}
