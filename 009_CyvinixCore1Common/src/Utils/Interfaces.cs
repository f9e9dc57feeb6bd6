using System;
using System.Collections.Generic;

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// A live subscription; Unsubscribe ends it and is safe to call twice.
	/// </summary>
	public interface ISubscription
	{
		bool IsSubscribed { get; }
		void Unsubscribe();
		bool IsIdenticalTo(ISubscription to);
	}

	/// <summary>
	/// Hands out subscriptions to one change source and notifies them all.
	/// </summary>
	public interface SubscriptionHelper
	{
		void Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action onChanged);
		void Notify();
	}

	/// <summary>
	/// Subscriptions by key, or to every key at once.
	/// </summary>
	public interface SubscriptionHelper<K>
	{
		void Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, K key, Action<K> onChanged);
		void Subscribe(ref ISubscription subscription, Action<ISubscription> onAssignSubscription, Action<IEnumerable<K>> onChanged);
		bool HasSubscription(K key);
		void Notify(K key);
		void Notify(IEnumerable<K> keys);
		void NotifyAll();
	}

	/// <summary>
	/// Subscribing without a callback for the handed-out subscription.
	/// </summary>
	public static class SubscriptionHelperExtensions
	{
		public static void Subscribe(this SubscriptionHelper helper, ref ISubscription subscription, Action onChanged) =>
			helper.Subscribe(ref subscription, null, onChanged);

		public static void Subscribe<K>(this SubscriptionHelper<K> helper, ref ISubscription subscription, K key, Action<K> onChanged) =>
			helper.Subscribe(ref subscription, null, key, onChanged);
	}

	public interface IResultSubscription<R> : ISubscription
	{
		R GetResult();
	}

	public interface IContextSeeker
	{
		C FindContext<C>(Func<C, bool> predicate = null, HashSet<object> analyzedObjects = null) where C : class;
	}

	public interface INumberAcceptor
	{
		double Number { set; }
	}

	public interface ITextAcceptor
	{
		string Text { set; }
	}

	public interface IObjectAcceptor<T>
	{
		T Value { set; }
	}

	public interface ITriggerAcceptor
	{
		void Perform();
	}

	/// <summary>
	/// Checks a text (such as a name the player typed) and hands back the text to use and whether
	/// it passed; the answer may come later.
	/// </summary>
	public interface ITextFilter
	{
		void FilterText(string text, Action<(string result, bool success)> onDone);
	}

	public interface IBatchProvider
	{
		int BatchIndex { get; }
	}

	public interface IMergeableEntity
	{
		void MergeWith(IMergeableEntity entity);
	}
}

namespace Cyvinix.Core1.Common.Utils
{
	/// <summary>
	/// Something whose position a host converts into its own space.
	/// </summary>
	public interface IPositionConversionTarget
	{
		Lime.Widget GetConversionTarget();
	}

	public interface IPositionConversionHost
	{
		Lime.Vector2? CalculatePositionFor(IPositionConversionTarget target);
	}
}
