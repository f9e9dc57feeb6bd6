/*
 * Runs actions on the main thread and picks a desktop rendering backend. Callers on other threads
 * put actions on a shared concurrent queue and ask Lime to run ProcessMainThreadActionsQueue on
 * the main thread, which empties the queue in first-in, first-out order. Callers already on the
 * main thread run their action at once. PickBestDesktopRenderingBackend prefers Direct3D11, then
 * OpenGL, then Metal.
 */
using System;
using Lime;
using Exception = System.Exception;
using System.Collections.Concurrent;
using System.Linq;

namespace Cyvinix.Core1.Common.Extensions
{
	public static class ApplicationExtensions
	{
		public static void AssertMainThread()
		{
			if (Application.IsMain(Application.CurrentThread))
				return;
			throw new Exception("Action can be performed only in main thread");
		}

		private static readonly ConcurrentQueue<Action> ToMainThreadActions = new ConcurrentQueue<Action>();

		/// <summary>
		/// WORKAROUND: Only dispatches actions if we're actually called on the main thread, just
		/// in case we're implemented incorrectly.
		/// </summary>
		public static void ProcessMainThreadActionsQueueSafe()
		{
			if (!Application.IsMain(Application.CurrentThread)) {
				return;
			}
			ProcessMainThreadActionsQueue();
		}
		
		public static void ProcessMainThreadActionsQueue()
		{
			if (!Application.IsMain(Application.CurrentThread)) {
				throw new Exception("Call ProcessMainThreadActionsQueue only in main thread");
			}
			
			// The loop runs until the queue is empty, so one drain may run actions from several
			// callers. Actions queued while it runs are picked up by the same loop.
			while (ToMainThreadActions.TryDequeue(out var entry)) {
				entry.Invoke();
			}
		}
		
		public static void InvokeOnMainThreadDeadlockFree(Action action)
		{
			if (Application.IsMain(Application.CurrentThread)) {
				action.Invoke();
			} else {
				ToMainThreadActions.Enqueue(action);
				// Each queued action asks for its own drain. A drain that comes after an earlier
				// one has emptied the queue just does nothing.
				Application.InvokeOnMainThread(ProcessMainThreadActionsQueue);
			}
		}

		public static RenderingBackend PickBestDesktopRenderingBackend(params RenderingBackend[] allowedBackends)
		{
			var supportedRenderingBackends = Application.EnumerateSupportedRenderingBackends().ToList();

			// An empty allowedBackends list allows every supported backend.
			bool CheckBackend(RenderingBackend renderingBackend) =>
				supportedRenderingBackends.Contains(renderingBackend) &&
				(allowedBackends.Length == 0 || allowedBackends.Contains(renderingBackend));

			if (CheckBackend(RenderingBackend.Direct3D11)) {
				return RenderingBackend.Direct3D11;
			}

			if (CheckBackend(RenderingBackend.OpenGL)) {
				return RenderingBackend.OpenGL;
			}

			if (CheckBackend(RenderingBackend.Metal)) {
				return RenderingBackend.Metal;
			}

			throw new Exception("No valid rendering backend found");
		}
	}
}
