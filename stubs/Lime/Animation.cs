// Stand-in for the Lime engine: animations, markers, animators and their bookkeeping.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lime
{
	public interface IAnimable
	{
		IAnimable Owner { get; set; }
	}

	public static partial class AnimableExtensions
	{
		/// <summary>
		/// Empty in this stub, so nothing is unbound, unlike Lime, where it unbinds the animators
		/// bound to the object.
		/// </summary>
		public static void UnbindAnimators(this IAnimable animable)
		{
		}
	}

	public partial class Animable : IAnimable
	{
		private IAnimable owner;

		public IAnimable Owner
		{
			get => owner;
			set {
				if (owner == value)
					return;
				var previous = owner;
				owner = value;
				OnOwnerChanged(previous);
			}
		}

		protected virtual void OnOwnerChanged(IAnimable previousOwner) { }
	}

	public interface IAnimationHost
	{
		Node OwnerNode { get; }
		AnimatorCollection Animators { get; }
	}

	/// <summary>A list whose items get the list's owner as their own.</summary>
	public partial class AnimableList<T> : Animable, IList<T>
	{
		private readonly List<T> list = new List<T>();
		public int Count => list.Count;
		public bool IsReadOnly => false;
		public T this[int index] { get => list[index]; set { list[index] = value; ((IAnimable)value).Owner = this; } }
		public void Add(T item) => Insert(list.Count, item);
		public void Insert(int index, T item) { list.Insert(index, item); ((IAnimable)item).Owner = this; }
		public bool Remove(T item) => list.Remove(item);
		public void RemoveAt(int index) => list.RemoveAt(index);
		public void Clear() => list.Clear();
		public bool Contains(T item) => list.Contains(item);
		public int IndexOf(T item) => list.IndexOf(item);
		public void CopyTo(T[] array, int index) => list.CopyTo(array, index);
		public IEnumerator<T> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public static partial class AnimationUtils
	{
		public const int FramesPerSecond = 30;
		public const double SecondsPerFrame = 1.0 / FramesPerSecond;
		public static int SecondsToFrames(double seconds) => (int)Math.Floor(seconds * FramesPerSecond + 1e-6);
		public static double FramesToSeconds(double frames) => frames / FramesPerSecond;
	}

	public enum MarkerAction
	{
		Play,
		Stop,
		Jump,
		Destroy,
		None,
	}

	public partial class Marker
	{
		public string Id { get; set; }
		public int Frame { get; set; }
		public MarkerAction Action { get; set; }
		public string JumpTo { get; set; }
		public Action CustomAction { get; set; }
		public Animation Owner { get; internal set; }
		public double Time => AnimationUtils.FramesToSeconds(Frame);
		public Marker() { }
		public Marker(string id, int frame, MarkerAction action, string jumpTo = null)
		{
			Id = id;
			Frame = frame;
			Action = action;
			JumpTo = jumpTo;
		}
		public Marker Clone() => new Marker(Id, Frame, Action, JumpTo) { CustomAction = CustomAction };
		public override string ToString() => $"{Id} {Frame} {Action}";
	}

	/// <summary>Markers of an animation, kept in frame order.</summary>
	public partial class MarkerList : IReadOnlyList<Marker>
	{
		private readonly List<Marker> list = new List<Marker>();
		private readonly Animation owner;
		public MarkerList(Animation owner) { this.owner = owner; }
		public int Count => list.Count;
		public Marker this[int index] => list[index];
		public Marker this[string id] => Find(id);

		public void Add(Marker marker)
		{
			var i = list.FindIndex(m => m.Frame > marker.Frame);
			list.Insert(i < 0 ? list.Count : i, marker);
			marker.Owner = owner;
		}

		public void AddOrReplace(Marker marker)
		{
			list.RemoveAll(m => m.Frame == marker.Frame);
			Add(marker);
		}

		public bool Remove(Marker marker) => list.Remove(marker);
		public void Clear() => list.Clear();
		public Marker TryFind(string id) => list.FirstOrDefault(m => m.Id == id);
		public bool TryFind(string id, out Marker marker) => (marker = TryFind(id)) != null;
		/// <summary>
		/// Lime throws for an id it lacks. This stub throws too, except inside a blank placeholder,
		/// where it adds a Play marker at frame 0 and returns it.
		/// </summary>
		public Marker Find(string id) => TryFind(id) ?? (owner?.OwnerNode?.InsideBlank() == true ? BlankMarker(id) : throw new ArgumentException($"Marker '{id}' not found"));

		/// <summary>
		/// A marker required by name in a blank placeholder's animation, which the scene would hold: it stands
		/// at the first frame, before the stop that a blank's run puts there, so its custom action runs on the
		/// next update.
		/// </summary>
		private Marker BlankMarker(string id)
		{
			Logger.Write("Warning: no marker '{0}' in the blank placeholder's node '{1}'", id, owner.OwnerNode);
			var marker = new Marker(id, 0, MarkerAction.Play) { Owner = owner };
			list.Insert(0, marker);
			return marker;
		}
		public int FindIndex(Predicate<Marker> match) => list.FindIndex(match);
		public int IndexOf(Marker marker) => list.IndexOf(marker);
		public Marker GetByFrame(int frame) => list.FirstOrDefault(m => m.Frame == frame);
		public IEnumerator<Marker> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	/// <summary>Runs and advances animations; a replacement engine can change how markers start and stop.</summary>
	public partial class AnimationEngine
	{
		public virtual bool TryRunAnimation(Animation animation, string markerId, double animationTimeCorrection = 0) =>
			animation.RunCore(markerId, animationTimeCorrection);

		public virtual void AdvanceAnimation(Animation animation, float delta) => animation.AdvanceCore(delta);

		public virtual void RaiseStopped(Animation animation)
		{
			animation.Stopped?.Invoke();
			animation.RaiseAssuredStopped();
		}

		/// <summary>
		/// Always true here, and the build below does nothing, unlike Lime, which caches the
		/// animators an animation drives and rebuilds that set when it goes stale.
		/// </summary>
		public virtual bool AreEffectiveAnimatorsValid(Animation animation) => true;
		public virtual void BuildEffectiveAnimators(Animation animation) { }
	}

	public partial class DefaultAnimationEngine : AnimationEngine
	{
		public static readonly DefaultAnimationEngine Instance = new DefaultAnimationEngine();
	}

	public partial class Animation
	{
		private double time;
		public string Id { get; set; }
		public MarkerList Markers { get; }
		public Node OwnerNode { get; internal set; }
		public Node Owner => OwnerNode;
		public bool IsRunning { get; set; }
		public string RunningMarkerId { get; set; }
		public bool IsLegacy => Id == null;
		public AnimationEngine AnimationEngine { get; set; } = DefaultAnimationEngine.Instance;
		public Action Stopped;
		public Action AssuredStopped;

		public Animation() { Markers = new MarkerList(this); }

		public double Time
		{
			get => time;
			set {
				time = value;
				ApplyAnimators();
			}
		}

		public int Frame
		{
			get => AnimationUtils.SecondsToFrames(time);
			set => Time = AnimationUtils.FramesToSeconds(value);
		}

		/// <summary>Starts from the marker; an earlier run that had not stopped counts as stopped.</summary>
		public bool TryRun(string markerId = null, double timeCorrection = 0) => AnimationEngine.TryRunAnimation(this, markerId, timeCorrection);

		internal bool RunCore(string markerId, double timeCorrection)
		{
			Marker marker = null;
			if (markerId != null && !Markers.TryFind(markerId, out marker))
				return false;
			RaiseAssuredStopped();
			RunningMarkerId = markerId;
			IsRunning = true;
			Time = (marker?.Time ?? 0) + timeCorrection;
			return true;
		}

		public void Run(string markerId = null)
		{
			if (!TryRun(markerId))
				throw new Lime.Exception("Unknown marker '{0}'", markerId);
		}

		public void Stop()
		{
			IsRunning = false;
			RaiseAssuredStopped();
		}

		/// <summary>The action is called once the animation stops, or at once when it is already stopped and immediate invocation is asked.</summary>
		public void ScheduleAssuredStopped(Action onStopped, bool immediatelyInvokeIfStopped = true)
		{
			if (!IsRunning && immediatelyInvokeIfStopped) {
				onStopped?.Invoke();
				return;
			}
			AssuredStopped += onStopped;
		}

		internal void RaiseAssuredStopped()
		{
			var a = AssuredStopped;
			AssuredStopped = null;
			a?.Invoke();
		}

		/// <summary>Moves the time forward and acts on the markers passed (stop, jump, custom actions).</summary>
		public void Advance(float delta) => AnimationEngine.AdvanceAnimation(this, delta);

		internal void AdvanceCore(float delta)
		{
			if (!IsRunning)
				return;
			var prevFrame = Frame;
			var newTime = time + delta;
			var newFrame = AnimationUtils.SecondsToFrames(newTime);
			foreach (var marker in Markers.ToList()) {
				if (marker.Frame <= prevFrame && !(marker.Frame == prevFrame && prevFrame == AnimationUtils.SecondsToFrames(MarkerStartTime)))
					continue;
				if (marker.Frame > newFrame)
					break;
				marker.CustomAction?.Invoke();
				switch (marker.Action) {
					case MarkerAction.Stop:
						Time = marker.Time;
						IsRunning = false;
						AnimationEngine.RaiseStopped(this);
						return;
					case MarkerAction.Jump:
						if (marker.JumpTo != null && Markers.TryFind(marker.JumpTo, out var target) && target != marker) {
							var overflow = newTime - marker.Time;
							RunningMarkerId = target.Id;
							Time = target.Time + overflow;
							return;
						}
						break;
					case MarkerAction.Destroy:
						Time = marker.Time;
						IsRunning = false;
						OwnerNode?.Unlink();
						RaiseAssuredStopped();
						return;
				}
			}
			Time = newTime;
		}

		private double MarkerStartTime => RunningMarkerId != null && Markers.TryFind(RunningMarkerId, out var m) ? m.Time : -1;

		private void ApplyAnimators()
		{
			if (OwnerNode == null)
				return;
			foreach (var a in OwnerNode.Animators.Where(a => a.AnimationId == Id).ToList())
				a.Apply(time);
			foreach (var n in OwnerNode.Nodes.ToList())
				foreach (var a in n.Animators.Where(a => a.AnimationId == Id).ToList())
					a.Apply(time);
		}

		public Animation Clone()
		{
			var a = new Animation { Id = Id, time = time, IsRunning = IsRunning, RunningMarkerId = RunningMarkerId, AnimationEngine = AnimationEngine };
			foreach (var m in Markers)
				a.Markers.Add(m.Clone());
			return a;
		}
	}

	public partial class AnimationCollection : IList<Animation>
	{
		private readonly List<Animation> list = new List<Animation>();
		private readonly Node owner;
		public AnimationCollection(Node owner) { this.owner = owner; }
		public int Count => list.Count;
		public bool IsReadOnly => false;
		public Animation this[int index] { get => list[index]; set { list[index] = value; value.OwnerNode = owner; } }
		public Animation this[string id] => Find(id);
		public void Add(Animation a) => Insert(list.Count, a);
		public void Insert(int index, Animation a) { list.Insert(index, a); a.OwnerNode = owner; }
		public bool Remove(Animation a) => list.Remove(a);
		public void RemoveAt(int index) => list.RemoveAt(index);
		public void Clear() => list.Clear();
		public bool Contains(Animation a) => list.Contains(a);
		public int IndexOf(Animation a) => list.IndexOf(a);
		public void CopyTo(Animation[] array, int index) => list.CopyTo(array, index);
		public Animation Find(string id) => list.FirstOrDefault(a => a.Id == id);
		public bool TryFind(string id, out Animation animation) => (animation = id == null ? owner.DefaultAnimation : Find(id)) != null;
		public IEnumerator<Animation> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	public partial class Keyframe<T>
	{
		public int Frame;
		public T Value;
		public KeyFunction Function;
		public Keyframe() { }
		public Keyframe(int frame, T value, KeyFunction function = KeyFunction.Linear) { Frame = frame; Value = value; Function = function; }
	}

	public enum KeyFunction
	{
		Linear,
		Steep,
		Spline,
		ClosedSpline,
	}

	public interface IAnimator
	{
		IAnimationHost Owner { get; set; }
		string TargetPropertyPath { get; set; }
		string AnimationId { get; set; }
		bool IsTriggerable { get; }
		Type ValueType { get; }
		int Duration { get; }
		void ExecuteTrigger(int frame, double animationTimeCorrection);
		void Apply(double time);
		IAnimator Clone();
		IKeyframeList Keys { get; }
		IEnumerable<IKeyframe> ReadonlyKeys { get; }
	}

	public partial class Animator<T> : IAnimator
	{
		public IAnimationHost Owner { get; set; }
		public string TargetPropertyPath { get; set; }
		public string AnimationId { get; set; }
		public List<Keyframe<T>> ReadonlyKeys { get; } = new List<Keyframe<T>>();
		public List<Keyframe<T>> Keys => ReadonlyKeys;
		IEnumerable<IKeyframe> IAnimator.ReadonlyKeys => ReadonlyKeys;
		public Type ValueType => typeof(T);
		public int Duration => ReadonlyKeys.Count == 0 ? 0 : ReadonlyKeys[ReadonlyKeys.Count - 1].Frame;
		public bool IsTriggerable => Target is BehaviorComponent
			|| TargetProperty?.GetCustomAttribute<TriggerAttribute>() != null;

		private object Target => Owner is Node n && TargetPropertyPath != null && TargetPropertyPath.StartsWith("[")
			? n.Components.FirstOrDefault(c => TargetPropertyPath.StartsWith("[" + c.GetType().Name + "]")) : Owner;

		private string PropertyName => TargetPropertyPath?.Substring(TargetPropertyPath.LastIndexOf(']') + 1).TrimStart('.');
		private PropertyInfo TargetProperty => Target?.GetType().GetProperty(PropertyName ?? "");

		public T CalcValue(double time)
		{
			var frame = time * AnimationUtils.FramesPerSecond;
			var keys = ReadonlyKeys;
			if (keys.Count == 0)
				return default;
			var i = keys.FindLastIndex(k => k.Frame <= frame);
			if (i < 0)
				return keys[0].Value;
			// Only Steep keys hold their value. Spline and ClosedSpline keys are blended linearly
			// here, unlike Lime, which interpolates them along a spline.
			if (i == keys.Count - 1 || keys[i].Function == KeyFunction.Steep)
				return keys[i].Value;
			var t = (float)((frame - keys[i].Frame) / (keys[i + 1].Frame - keys[i].Frame));
			return Interpolate(t, keys[i].Value, keys[i + 1].Value);
		}

		protected virtual T Interpolate(float t, T a, T b)
		{
			object r = (a, b) switch {
				(float x, float y) => Mathf.Lerp(t, x, y),
				(Vector2 x, Vector2 y) => Vector2.Lerp(t, x, y),
				(Vector3 x, Vector3 y) => Vector3.Lerp(t, x, y),
				(Color4 x, Color4 y) => Color4.Lerp(t, x, y),
				(Quaternion x, Quaternion y) => Quaternion.Slerp(x, y, t),
				_ => a,
			};
			return (T)r;
		}

		public void Apply(double time)
		{
			var p = TargetProperty;
			if (p != null && p.CanWrite && ReadonlyKeys.Count > 0 && p.PropertyType.IsAssignableFrom(typeof(T)))
				p.SetValue(Target, CalcValue(time));
		}

		public void ExecuteTrigger(int frame, double animationTimeCorrection)
		{
			var i = ReadonlyKeys.FindIndex(k => k.Frame == frame);
			if (i < 0)
				return;
			if (Target is BehaviorComponent b)
				b.OnTrigger(PropertyName, ReadonlyKeys[i].Value, animationTimeCorrection);
			else
				TargetProperty?.SetValue(Target, ReadonlyKeys[i].Value);
		}

		public IAnimator Clone()
		{
			var c = (Animator<T>)MemberwiseClone();
			typeof(Animator<T>).GetProperty(nameof(ReadonlyKeys)).SetValue(c, new List<Keyframe<T>>(ReadonlyKeys));
			return c;
		}
	}

	public partial class AnimatorCollection : IEnumerable<IAnimator>
	{
		private readonly List<IAnimator> list = new List<IAnimator>();
		private readonly IAnimationHost owner;
		public AnimatorCollection(IAnimationHost owner) { this.owner = owner; }
		public int Count => list.Count;
		public IAnimator this[string propertyPath, string animationId = null] =>
			TryFind(propertyPath, out var a, animationId) ? a : null;
		public void Add(IAnimator animator) { list.Add(animator); animator.Owner = owner; }
		public bool Remove(IAnimator animator) => list.Remove(animator);
		public void Clear() => list.Clear();
		public bool TryFind(string propertyPath, out IAnimator animator, string animationId = null) =>
			(animator = list.FirstOrDefault(a => a.TargetPropertyPath == propertyPath && a.AnimationId == animationId)) != null;
		public bool TryFind<T>(string propertyPath, out Animator<T> animator, string animationId = null) =>
			(animator = list.OfType<Animator<T>>().FirstOrDefault(a => a.TargetPropertyPath == propertyPath && a.AnimationId == animationId)) != null;
		public IEnumerator<IAnimator> GetEnumerator() => list.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
	}

	/// <summary>Marks a property whose keys fire as triggers.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public partial class TriggerAttribute : Attribute { }
}
