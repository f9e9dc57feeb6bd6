/*
 * A multi-component member that is also an ICitronLifeCycleProvider, relaying its own built and
 * owner-change events to the consumers registered on it. A consumer that registers after OnBuilt
 * gets OnBuilt at once, so late and early registration see the same events. Animated fields are
 * not supported: isOnAnimatedSupported returns false and SetAnimatedField throws.
 */
using Cyvinix.Core1.Common.CitronLifeCycle;
using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Components
{
	public abstract class CitronedMultiComponentMember : MultiComponentMember, ICitronLifeCycleProvider
	{
		private readonly List<ICitronLifeCycleConsumer> citronLifeCycleConsumers;
		private bool isBuilt;
		
		protected CitronedMultiComponentMember()
		{
			citronLifeCycleConsumers = new List<ICitronLifeCycleConsumer>();
		}

		public override void OnBuilt()
		{
			// Set before relaying so that any RegConsumer call from here on replays OnBuilt to the
			// new consumer.
			isBuilt = true;
			base.OnBuilt();
			foreach (var consumer in citronLifeCycleConsumers)
			{
				consumer.OnBuilt();
			}
		}

		protected override void OnOwnerChanged()
		{
			base.OnOwnerChanged();
			foreach (var consumer in citronLifeCycleConsumers)
			{
				consumer.OnOwnerChanged();
				// Each owner change is also reported as an in-game change, because IsInGame below
				// is computed from the owner.
				consumer.OnInGameChanged();
			}
		}

		bool ICitronLifeCycleProvider.isOnAnimatedSupported()
		{
			return false;
		}

		void ICitronLifeCycleProvider.RegConsumer(ICitronLifeCycleConsumer consumer)
		{
			citronLifeCycleConsumers.Add(consumer);
			consumer.OnRegistered(this);
			if (isBuilt)
			{
				consumer.OnBuilt();
			}
		}

		Lime.Node ICitronLifeCycleProvider.GetOwner()
		{
			return GetNodeOwner();
		}

		/// <summary>
		/// False when no owner was provided or when the weakly held owner has been collected.
		/// </summary>
		bool ICitronLifeCycleProvider.IsInGame()
		{
			var owner = GetNodeOwner();
			if (owner == null)
			{
				return false;
			}
			else
			{
				return CitronLifeCycle.IsInGamePattern.IsInGame(owner);
			}
		}
		bool ICitronLifeCycleProvider.SetAnimatedField<T>(ref T field, in T newValue)
		{
			throw new NotSupportedException();
		}
	}
}
