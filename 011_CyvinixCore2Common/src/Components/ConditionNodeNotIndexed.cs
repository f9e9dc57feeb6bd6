using System;
using System.Linq;
using Cyvinix.Core1.Common.Conditions;
using Cyvinix.Core1.Common.CitronLifeCycle;
using Cyvinix.Core1.Common.Utils;
using JetBrains.Annotations;
using Lime;
using Yuzu;

namespace Cyvinix.Core2.Common.Components
{
	/// <summary>
	/// [Art]
	/// Нужен для проверки не зарегистрирован ли node в NodeIndexationRegistry с таким id.
	///
	/// It is needed to check if a node is not registered in the NodeIndexationRegistry with this id.
	/// </summary>
	[TangerineMenuPath("Indexation/")]
	[TangerineTooltip("[Art]\nНужен для проверки не зарегистрирован ли node в NodeIndexationRegistry с таким id.\n\nIt is needed to check if a node is not registered in the NodeIndexationRegistry with this id.")]
	public class ConditionNodeNotIndexed : AvailabilityConditionBase
	{
		private string nodeId;

		[YuzuMember, TangerineStaticProperty]
		public string NodeId
		{
			get => nodeId;
			[Obsolete("Yuzu Only")]
			set => nodeId = value;
		}
		
		public override void Subscribe(out IConditionSubscription subscription, [NotNull] Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			void OnProcedure(string changedNodeId)
			{
				onChanged();
			}

			void Initialize(NestedSubscriptionHolder holder)
			{
				// Re-evaluation is driven only by registry changes for NodeId; the changed id
				// itself is ignored.
				NodeIndexationRegistry.Changed.Subscribe(ref holder.Subscription, null, NodeId, OnProcedure);
			}

			// Mirror of ConditionNodeIndexed without the Local option: true only while no node is
			// registered under NodeId.
			bool Check(out TimeSpan? time, out int? increment)
			{
				increment = null;
				time = null;

				// Always a global lookup with no owner scope, so a node with this id anywhere
				// makes the condition false.
				var enumerable = NodeIndexationRegistry.GetNodesById(NodeId);
				var res = !enumerable.Any();

				return res;
			}

			void Finalize(NestedSubscriptionHolder holder)
			{
				holder.Subscription.Unsubscribe();
			}

			new DelegatableNaiveConditionSubscription(out subscription, Initialize, Check, Finalize).Start();
		}
	}
}
