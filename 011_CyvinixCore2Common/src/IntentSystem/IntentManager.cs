/*
 * Keeps a shared list of pending intents in the SharedStorage async store and runs them on demand.
 * The register and unregister methods each edit that list in one Change call. FireAll works from a
 * snapshot and removes and handles each entry in its own Change call, while HandleAll runs a given
 * sequence without touching the store.
 */
namespace Cyvinix.Core2.Common.IntentSystem
{
	using System.Collections.Generic;
	using System.Linq;

	using Yuzu;

	using Cyvinix.Core1.Common.Store;

	public class IntentManager
	{
		class Storage : IAsyncStorage2Member
		{
			[YuzuMember]
			public List<IIntent> Intents = new List<IIntent>();

			void IAsyncStorage2Member.OnChanged()
			{
			}

			IAsyncStorage2Member IAsyncStorage2Member.Clone()
			{
				// Clone gives the copy its own list, so adding to or removing from the copy leaves
				// this instance's Intents untouched.
				Storage storage = (Storage)this.MemberwiseClone();
				storage.Intents = new List<IIntent>(this.Intents);
				return storage;
			}
		}

		public static readonly IntentManager Instance = new IntentManager();

		public void TryRegister(IIntent intent)
		{
			if (intent == null)
				return;

			Register(intent);
		}

		public void Register(IIntent intent)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Intents.Add(intent));
		}

		public void RegisterAll(IEnumerable<IIntent> intents)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Intents.AddRange(intents));
		}

		public void Unregister(IIntent intent)
		{
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Intents.Remove(intent));
		}

		public void UnregisterAll(IEnumerable<IIntent> intents)
		{
			// Unlike Unregister, which drops only the first matching entry, this removes every
			// occurrence of each listed intent.
			AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) => storage.Intents.RemoveAll(intent => intents.Contains(intent)));
		}

		public void FireAll()
		{
			// Works from a copy, so intents registered while firing wait for the next call. A
			// duplicate entry is handled once per occurrence, and Handle runs even when Remove
			// finds nothing.
			List<IIntent> intents = AsyncStorage2<SharedStorage>.Instance.Get<Storage>().Intents.ToList();
			foreach (IIntent intent in intents)
			{
				AsyncStorage2<SharedStorage>.Change<Storage>((ref Storage storage) =>
				{
					storage.Intents.Remove(intent);
					intent.Handle();
				});
			}
		}

		public static void HandleAll(IEnumerable<IIntent> intents)
		{
			if (intents == null)
				return;

			foreach (IIntent intent in intents)
			{
				intent.Handle();
			}
		}
	}
}
