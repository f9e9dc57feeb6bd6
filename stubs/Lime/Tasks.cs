// Stand-in for the Lime engine: coroutine tasks and their per-frame scheduling on nodes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Lime
{
	/// <summary>
	/// A coroutine. Yield null to wait one frame, a number to wait that many seconds, another
	/// enumerator to run it to the end first, or a Task to wait for it.
	/// </summary>
	public partial class Task : IDisposable
	{
		[ThreadStatic]
		private static Task current;
		private readonly Stack<IEnumerator<object>> stack = new Stack<IEnumerator<object>>();
		private double waitTime;
		private Func<bool> waitPredicate;
		private Task waitTask;
		public object Tag { get; set; }
		public float Delta { get; private set; }
		public bool Completed => stack.Count == 0;
		public static Task Current => current;
		public event Action<Task> Stopped;

		public Task(IEnumerator<object> e, object tag = null)
		{
			stack.Push(e);
			Tag = tag;
		}

		/// <summary>Runs one frame of the coroutine.</summary>
		public void Advance(float delta)
		{
			if (Completed)
				return;
			Delta = delta;
			if (waitTime > 0) {
				waitTime -= delta;
				if (waitTime > 0)
					return;
			}
			if (waitPredicate != null) {
				if (waitPredicate())
					return;
				waitPredicate = null;
			}
			if (waitTask != null) {
				if (!waitTask.Completed)
					return;
				waitTask = null;
			}
			var saved = current;
			current = this;
			try {
				while (stack.Count > 0) {
					var e = stack.Peek();
					var moved = e.MoveNext();
					// A coroutine that stops its own task has emptied the stack.
					if (stack.Count == 0)
						break;
					if (!moved) {
						stack.Pop();
						e.Dispose();
						continue;
					}
					var v = e.Current;
					if (v is IEnumerator<object> nested) {
						stack.Push(nested);
						continue;
					}
					if (v is IEnumerable<object> seq) {
						stack.Push(seq.GetEnumerator());
						continue;
					}
					switch (v) {
						case int i: waitTime = i; break;
						case float f: waitTime = f; break;
						case double d: waitTime = d; break;
						case Task t: waitTask = t; break;
						case WaitPredicate p: waitPredicate = p.Predicate; break;
					}
					break;
				}
			} finally {
				current = saved;
			}
			if (Completed)
				Stopped?.Invoke(this);
		}

		public void Dispose()
		{
			while (stack.Count > 0)
				stack.Pop().Dispose();
			Stopped?.Invoke(this);
		}

		public static Task Delay(float time, Action action) => new Task(DelayRoutine(time, action));

		private static IEnumerator<object> DelayRoutine(float time, Action action)
		{
			yield return time;
			action();
		}

		public static IEnumerator<object> ExecuteAsync(Action action)
		{
			var t = System.Threading.Tasks.Task.Run(action);
			while (!t.IsCompleted)
				yield return null;
			t.Wait();
		}

		public static IEnumerator<object> Repeat(Func<bool> f)
		{
			while (f())
				yield return null;
		}

		public static WaitPredicate WaitWhile(Func<bool> predicate) => new WaitPredicate(predicate);

		/// <summary>Eases from 0 to 1 along a quarter sine wave, one value a frame; the last value is 1.</summary>
		public static IEnumerable<float> SinMotion(float timePeriod, float from = 0, float to = 1)
		{
			for (float t = 0; t < timePeriod; t += Current?.Delta ?? 0) {
				yield return Mathf.Lerp(Mathf.Sin(t / timePeriod * Mathf.HalfPi), from, to);
				if (Current == null)
					break;
			}
			yield return to;
		}

		public static IEnumerable<float> LinearMotion(float timePeriod, float from = 0, float to = 1)
		{
			for (float t = 0; t < timePeriod; t += Current?.Delta ?? 0) {
				yield return Mathf.Lerp(t / timePeriod, from, to);
				if (Current == null)
					break;
			}
			yield return to;
		}

		public override string ToString() => Tag?.ToString() ?? base.ToString();
	}

	public partial class WaitPredicate
	{
		public readonly Func<bool> Predicate;
		public WaitPredicate(Func<bool> predicate) { Predicate = predicate; }
	}

	public partial class TaskList : IReadOnlyList<Task>
	{
		private readonly List<Task> tasks = new List<Task>();
		public Node Owner { get; }
		public TaskList(Node owner = null) { Owner = owner; }
		public static TaskList Current { get; private set; }
		public int Count => tasks.Count;
		public Task this[int index] => tasks[index];

		public Task Add(IEnumerator<object> e, object tag = null) => Add(new Task(e, tag));
		public Task Add(Func<IEnumerator<object>> f, object tag = null) => Add(new Task(f(), tag));

		public Task Add(Task task, object tag = null)
		{
			if (tag != null)
				task.Tag = tag;
			tasks.Add(task);
			return task;
		}

		public Task AddLoop(Action action, object tag = null) => Add(Loop(action), tag);

		private static IEnumerator<object> Loop(Action action)
		{
			while (true) {
				action();
				yield return null;
			}
		}

		public Task Replace(IEnumerator<object> e, object tag)
		{
			StopByTag(tag);
			return Add(e, tag);
		}

		public bool Remove(Task task)
		{
			if (task == null || !tasks.Remove(task))
				return false;
			task.Dispose();
			return true;
		}

		public void StopByTag(object tag)
		{
			foreach (var t in tasks.Where(t => Equals(t.Tag, tag)).ToList())
				Remove(t);
		}

		public bool AnyTagged(object tag) => tasks.Any(t => Equals(t.Tag, tag));

		public void Stop()
		{
			foreach (var t in tasks.ToList())
				Remove(t);
		}

		public void Update(float delta)
		{
			var saved = Current;
			Current = this;
			try {
				foreach (var t in tasks.ToList()) {
					if (!tasks.Contains(t))
						continue;
					t.Advance(delta);
					if (t.Completed)
						tasks.Remove(t);
				}
			} finally {
				Current = saved;
			}
		}

		public IEnumerator<Task> GetEnumerator() => tasks.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => tasks.GetEnumerator();
	}
}
