/*
 * Keeps a dictionary from each key to one proxy that holds every value registered under that key.
 * Register creates a proxy for a new key, or otherwise stores whatever the current proxy's Include
 * returns. Unregister stores whatever Exclude returns, and drops the key once that result is null
 * or reports no values. SimpleGroupRegistrator supplies a single-value proxy that becomes a
 * list-backed group proxy on a second value and reverts to a single proxy when one value remains.
 * It also lets subclasses run an action over the values of one key or of all keys.
 */
namespace Cyvinix.Core1.Common.Registrator
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Linq;

	public abstract class GroupRegistrator<TKey, TValue, TDataProxy> : IRegistrator<TKey, TValue>
		where TDataProxy : IDataProxy<TKey, TValue, TDataProxy>
	{
		protected abstract class DataProxy : IDataProxy<TKey, TValue, TDataProxy>
		{
			public TKey Id { get; }

			public abstract int ValueCount { get; }

			public DataProxy(TKey id)
			{
				Id = id;
			}

			public abstract TDataProxy Include(TValue value);
			public abstract TDataProxy Exclude(TValue value);
		}

		private readonly Dictionary<TKey, TDataProxy> items;

		protected abstract TDataProxy CreateDataProxy(TKey key, TValue value);
		
		public GroupRegistrator()
		{
			items = new Dictionary<TKey, TDataProxy>();
		}

		public virtual void Register(TKey key, TValue value)
		{
			Register(key, value, out _);
		}

		public virtual void Unregister(TKey key, TValue value)
		{
			Unregister(key, value, out _);
		}

		protected void Register(TKey key, TValue value, out TDataProxy newDataProxy)
		{
			// Include may return the same proxy or a replacement, so the result is always written
			// back into the dictionary.
			newDataProxy = TryGetDataProxy(key, out TDataProxy oldDataProxy)?
				oldDataProxy.Include(value) :
				CreateDataProxy(key, value);

			items[key] = newDataProxy;
		}

		protected void Unregister(TKey key, TValue value, out TDataProxy newDataProxy)
		{
			if (TryGetDataProxy(key, out TDataProxy oldDataProxy))
			{
				newDataProxy = oldDataProxy.Exclude(value);
				// SingleDataProxy.Exclude returns null when its only value is removed; the
				// null-conditional makes the comparison false, so the key is removed.
				if (newDataProxy?.ValueCount > 0)
				{
					items[key] = newDataProxy;
				}
				else
				{
					items.Remove(key);
				}

				return;
			}

			// With no proxy for the key, the dictionary is left unchanged and the out value is the
			// type default.
			newDataProxy = default;
		}

		protected bool TryGetDataProxy(TKey key, out TDataProxy dataProxy)
		{
			return items.TryGetValue(key, out dataProxy);
		}

		/// <summary>
		/// These return live dictionary views, so registering or unregistering while enumerating
		/// them makes the enumeration throw.
		/// </summary>
		protected IEnumerable<TDataProxy> GetAllDataProxy()
		{
			return items.Values;
		}

		protected IEnumerable<TKey> GetAllKeys()
		{
			return items.Keys;
		}
	}

	public abstract class SimpleGroupRegistrator<TKey, TValue>
		: GroupRegistrator<TKey, TValue, ISimpleDataProxy<TKey, TValue>>
	{
		protected sealed class SingleDataProxy
			: DataProxy, ISimpleDataProxy<TKey, TValue>
		{
			private readonly TValue value;

			/// <summary>
			/// A single proxy holds exactly one value by construction.
			/// </summary>
			public override int ValueCount => 1;

			public SingleDataProxy(TKey key, TValue value)
				: base(key)
			{
				this.value = value;
			}

			public override ISimpleDataProxy<TKey, TValue> Include(TValue value)
			{
				// A second value promotes this proxy to a group; registering A and then B under
				// one key gives a group holding [A, B].
				return new GroupDataProxy(Id, this.value, value);
			}

			public override ISimpleDataProxy<TKey, TValue> Exclude(TValue value)
			{
				// Removing the held value returns null so the registrator drops the key; any other
				// value leaves this proxy in place.
				return value.Equals(this.value) ? null : this;
			}

			public void ProcessValue(Action<TValue> processor)
			{
				processor.Invoke(value);
			}
		}

		protected sealed class GroupDataProxy
			: DataProxy, ISimpleDataProxy<TKey, TValue>
		{
			private readonly List<TValue> values;

			public override int ValueCount => values.Count;

			public GroupDataProxy(TKey key, params TValue[] groupItems)
				: base(key)
			{
				// One value is represented by SingleDataProxy, so a group needs at least two.
				Trace.Assert(groupItems.Length >= 2, "'groupItems' must contain at least two elements");

				values = new List<TValue>(groupItems);
			}

			public override ISimpleDataProxy<TKey, TValue> Include(TValue value)
			{
				// Duplicates are kept, so a value registered twice needs two Unregister calls to
				// disappear.
				values.Add(value);
				return this;
			}

			public override ISimpleDataProxy<TKey, TValue> Exclude(TValue value)
			{
				// Remove drops only the first equal value. For example, [A, B] minus B leaves one
				// value, so a SingleDataProxy holding A replaces the group. If the value was not
				// present, the group is returned unchanged.
				if (values.Remove(value) && ValueCount == 1)
				{
					return new SingleDataProxy(Id, values[0]);
				}

				return this;
			}

			public void ProcessValue(Action<TValue> processor)
			{
				// Iterating a copy lets the processor change this list without invalidating the
				// loop.
				foreach (TValue value in values.ToArray())
				{
					processor.Invoke(value);
				}
			}
		}

		/// <summary>
		/// Runs the predicate on each value until it first returns true and ignores all later
		/// values; its Process method is meant to be passed as the processor.
		/// </summary>
		protected class FirstItemProcessor
		{
			public bool IsItemProcessed { get; private set; }

			private readonly Predicate<TValue> predicate;

			public FirstItemProcessor(Predicate<TValue> processor)
			{
				predicate = processor;
			}

			public void Process(TValue value)
			{
				if (!IsItemProcessed)
				{
					IsItemProcessed = predicate.Invoke(value);
				}
			}
		}

		/// <summary>
		/// Does nothing when the key has no registered values.
		/// </summary>
		protected virtual void ProcessValue(TKey key, Action<TValue> processor)
		{
			if (TryGetDataProxy(key, out ISimpleDataProxy<TKey, TValue> dataProxy))
			{
				dataProxy.ProcessValue(processor);
			}
		}

		protected virtual void ProcessAllData(Action<TValue> processor)
		{
			foreach (ISimpleDataProxy<TKey, TValue> dataProxy in GetAllDataProxy())
			{
				dataProxy.ProcessValue(processor);
			}
		}

		protected override ISimpleDataProxy<TKey, TValue> CreateDataProxy(TKey key, TValue value)
		{
			return new SingleDataProxy(key, value);
		}
	}
}
