using System;

namespace Match3.Game
{
	/// <summary>
	/// Base of the game's disposable objects: Dispose runs PerformDispose once; later calls do nothing.
	/// </summary>
	public abstract class Disposable : IDisposable
	{
		private bool isDisposed;

		public void Dispose()
		{
			if (isDisposed) {
				return;
			}
			isDisposed = true;
			PerformDispose();
		}

		/// <summary>
		/// Disposes the object held in the field, if any, and clears the field.
		/// </summary>
		public static void SafeDisposeAndFree<T>(ref T disposable) where T : class, IDisposable
		{
			var value = disposable;
			disposable = null;
			value?.Dispose();
		}

		protected virtual void PerformDispose()
		{
		}

		protected void ThrowIfDisposed(string objectName = null)
		{
			if (isDisposed) {
				throw new ObjectDisposedException(objectName ?? GetType().Name);
			}
		}
	}
}
