// Stand-in for the Android host: the main thread's synchronization context, which on a device runs what is posted to it in the main thread's loop.
using System.Threading;
using Lime;

namespace AndroidHost
{
	/// <summary>
	/// What is posted (an await's continuation begun on the main thread) runs on the main thread in
	/// the next frame, with the engine's other main-thread actions.
	/// </summary>
	public class MainThreadSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback callback, object state) => Application.InvokeOnNextUpdate(() => callback(state));
	}
}
