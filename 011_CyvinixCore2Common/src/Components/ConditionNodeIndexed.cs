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
	/// Нужен для проверки зарегистрирован ли node в NodeIndexationRegistry с таким id.
	///
	/// It is needed to check if a node is registered in the NodeIndexationRegistry with this id.
	/// </summary>
	[TangerineMenuPath("Indexation/")]
	[TangerineTooltip("[Art]\nНужен для проверки зарегистрирован ли node в NodeIndexationRegistry с таким id.\n\nIt is needed to check if a node is registered in the NodeIndexationRegistry with this id.")]
	public class ConditionNodeIndexed : AvailabilityConditionBase
	{
		private string nodeId;
		private bool local;

		[YuzuMember, TangerineStaticProperty]
		public string NodeId
		{
			get => nodeId;
			[Obsolete("Yuzu Only")]
			set => nodeId = value;
		}

		/// <summary>
		/// Проверяет сам Owner и внутри его.
		///
		/// It is checked by the Owner himself and inside him.
		/// </summary>
		[TangerineTooltip("Проверяет сам Owner и внутри его.\n\nIt is checked by the Owner himself and inside him.")]
		[YuzuMember, TangerineStaticProperty]
		public bool Local
		{
			get => local;
			[Obsolete("Yuzu Only")]
			set => local = value;
		}

		public override void Subscribe(out IConditionSubscription subscription, [NotNull] Action onChanged,
			IContextSeeker contextSeeker = null)
		{
			// The owner is resolved once at subscribe time, so a later change of context does not
			// move the local search; when Local is false or no seeker is given, owner stays null
			// and only the global lookup is used.
			var owner = Local ? contextSeeker?.FindContext<Node>() : null;

			void OnProcedure(string changedNodeId)
			{
				onChanged();
			}

			void Initialize(NestedSubscriptionHolder holder)
			{
				// Subscribes only to registry changes for NodeId; the changed id passed to
				// OnProcedure is ignored and every such change just asks for a re-check.
				NodeIndexationRegistry.Changed.Subscribe(ref holder.Subscription, null, NodeId, OnProcedure);
			}

			// Never schedules a timed recheck or increment: both outputs are always null and the
			// result depends only on the registry.
			bool Check(out TimeSpan? time, out int? increment)
			{
				increment = null;
				time = null;
				
				// With Local set, the search is limited to the owner and its descendants; when
				// Local is false, any registered node with this id anywhere satisfies the check.
				var enumerable = Local ? 
					NodeIndexationRegistry.GetNodesById(NodeId, owner) :
					NodeIndexationRegistry.GetNodesById(NodeId);
				var res = enumerable.Any();

				return res;
			}

			void Finalize(NestedSubscriptionHolder holder)
			{
				// Releases the registry subscription made in Initialize, so the two must stay
				// paired.
				holder.Subscription.Unsubscribe();
			}

			new DelegatableNaiveConditionSubscription(out subscription, Initialize, Check, Finalize).Start();
		}
	}
}
