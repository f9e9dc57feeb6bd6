/*
 * Counts nested locks per key and reports only the transitions: onLocked fires when a key's count
 * goes from 0 to 1, and onUnlocked fires when it drops back to 0 and the key is removed. Callers
 * hold a lock object passed by ref, and freeing it decrements the count once. A lock that is never
 * freed is released from its finalizer on the main thread. Contextual locks remember a context and
 * can move to a new key when that context changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyvinix.Core1.Common.Extensions;

namespace Cyvinix.Core1.Common.Utils
{
	public class LockHelper<TKey>
	{
		/// <summary>
		/// Lock depth per key; a key is removed when its depth returns to 0, so IsLocked treats a
		/// missing key as depth 0.
		/// </summary>
		private readonly Dictionary<TKey, int> locksCounter;
		private readonly Action<TKey> onLocked;
		private readonly Action<TKey> onUnlocked;

		public LockHelper(Action<TKey> onLocked, Action<TKey> onUnlocked)
		{
			locksCounter = new Dictionary<TKey, int>();
			this.onLocked = onLocked;
			this.onUnlocked = onUnlocked;
		}

		/// <summary>
		/// A live view of the dictionary keys; locking or unlocking while enumerating it can throw,
		/// so the Safe variants below copy to an array first.
		/// </summary>
		public IEnumerable<TKey> EnumerateKeys() => locksCounter.Keys;

		public IEnumerable<TKey> EnumerateKeysSafe() => locksCounter.Keys.ToArray();

		public IEnumerable<(TKey key, int lockDepth)> EnumerateLocksSafe() => locksCounter.Select(pair => (pair.Key, pair.Value)).ToArray();

		public bool IsLocked(TKey key)
		{
			locksCounter.TryGetValue(key, out var lockDepth);
			return lockDepth > 0;
		}

		public void Lock(TKey key, ref LockHelper.ILock lockInstance)
		{
			// A non-null instance that is not yet used still holds one depth count; overwriting it
			// would leave that count with no owner, so it must be freed before it is reused.
			if (lockInstance is not null && !lockInstance.IsUsed())
				throw new Exception("Can not reuse unused lock");

			locksCounter.TryGetValue(key, out var lockDepth);
			++lockDepth;
			locksCounter[key] = lockDepth;

			lockInstance = new LockInstance<TKey>(this, key);
			// Only the first lock on a key raises onLocked; for example, locking "a" twice gives
			// depth 2 and one callback, and onUnlocked fires only after both are freed.
			if (lockDepth == 1)
				onLocked?.Invoke(key);
		}

		public void Lock<TContext>(TKey key, TContext context, ref LockHelper.IContextualLock<TKey, TContext> lockInstance)
		{
			if (lockInstance is not null && !lockInstance.IsUsed())
				throw new Exception("Can not reuse unused lock");

			locksCounter.TryGetValue(key, out var lockDepth);
			++lockDepth;
			locksCounter[key] = lockDepth;

			lockInstance = new ContextualLockInstance<TKey, TContext>(this, key, context);
			if (lockDepth == 1)
				onLocked?.Invoke(key);
		}

		/// <summary>
		/// A missing or already freed lock is replaced by a new one on keyBuilder's key; a live one
		/// is moved by the instance itself, which does nothing when the context is equal.
		/// </summary>
		public void TryRelockByContext<TContext>(Func<TKey> keyBuilder, TContext context, ref LockHelper.IContextualLock<TKey, TContext> lockInstance)
		{
			if (lockInstance is null || lockInstance.IsUsed())
				Lock(keyBuilder(), context, ref lockInstance);
			else
				lockInstance.TryRelockByContext(context, keyBuilder);
		}

		private void Relock(TKey key)
		{
			locksCounter.TryGetValue(key, out var lockDepth);
			++lockDepth;
			locksCounter[key] = lockDepth;

			if (lockDepth == 1)
				onLocked?.Invoke(key);
		}

		protected void Unlock(TKey key)
		{
			locksCounter.TryGetValue(key, out var lockDepth);
			--lockDepth;
			locksCounter[key] = lockDepth;

			if (lockDepth == 0)
			{
				locksCounter.Remove(key);
				onUnlocked?.Invoke(key);
			}
		}

		private class LockInstance<TLockKey> : LockHelper.ILock
		{
			private readonly LockHelper<TLockKey> helper;
			private readonly TLockKey key;
			/// <summary>
			/// Set once the lock is freed; it makes Free idempotent, so a second call or the
			/// finalizer cannot decrement the same count twice.
			/// </summary>
			private bool used;

			public LockInstance(LockHelper<TLockKey> helper, TLockKey key)
			{
				this.helper = helper;
				this.key = key;
			}

			bool LockHelper.ILock.IsUsed() => used;

			void LockHelper.ILock.Free() 
			{
				if (used)
					return;

				used = true;
				helper.Unlock(key);
			}

			/// <summary>
			/// Finalizers run on the GC thread, so the release is posted to the main thread instead
			/// of touching the dictionary and callbacks from the finalizer.
			/// </summary>
			~LockInstance()
			{
				if (used)
					return;

				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => (this as LockHelper.ILock).Free());
			}
		}

		private class ContextualLockInstance<TLockKey, TLockContext> : LockHelper.IContextualLock<TLockKey, TLockContext>
		{
			private readonly LockHelper<TLockKey> helper;
			private TLockKey key;
			private TLockContext context;
			private bool used;

			TLockContext LockHelper.IContextualLock<TLockKey, TLockContext>.Context => context;

			public ContextualLockInstance(LockHelper<TLockKey> helper, TLockKey key, TLockContext context)
			{
				this.helper = helper;
				this.key = key;
				this.context = context;
			}

			bool LockHelper.IContextualLock<TLockKey, TLockContext>.TryRelockByContext(TLockContext newContext, Func<TLockKey> keyBuilder)
			{
				// Still held with an equal context: nothing changes and false is returned.
				if (!used && Equals(context, newContext))
					return false;

				// Releasing the old key before relocking means relocking the same key goes 1 → 0 →
				// 1, raising onUnlocked and then onLocked; an instance that was already freed is
				// simply re-armed.
				if (!used)
				{
					used = true;
					helper.Unlock(key);
				}

				used = false;
				context = newContext;
				// Without keyBuilder the lock keeps its previous key and only the context changes.
				if (keyBuilder is not null)
					key = keyBuilder();
				helper.Relock(key);

				return true;
			}

			bool LockHelper.ILock.IsUsed() => used;

			void LockHelper.ILock.Free()
			{
				if (used)
					return;

				used = true;
				helper.Unlock(key);
			}

			~ContextualLockInstance()
			{
				if (used)
					return;

				ApplicationExtensions.InvokeOnMainThreadDeadlockFree(() => (this as LockHelper.ILock).Free());
			}
		}
	}
}
